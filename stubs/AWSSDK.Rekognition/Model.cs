// Stand-in for AWSSDK.Rekognition: the requests, responses and models of the operations the app calls.
namespace Amazon.Rekognition.Model;

public class Image
{
    /// <summary>
    /// The real Image can instead point to an S3Object in a bucket; this stub carries only inline
    /// Bytes.
    /// </summary>
    public MemoryStream Bytes { get; set; }
}

public class User
{
    public string UserId { get; set; }
    public string UserStatus { get; set; }
}

public class Face
{
    public string FaceId { get; set; }
    public string ExternalImageId { get; set; }
    public string ImageId { get; set; }
    public string UserId { get; set; }
    public float? Confidence { get; set; }
}

public class FaceRecord
{
    public Face Face { get; set; }
}

public class FaceMatch
{
    public float? Similarity { get; set; }
    public Face Face { get; set; }
}

public class CreateUserRequest
{
    public string CollectionId { get; set; }
    public string UserId { get; set; }
}

public class CreateUserResponse
{
}

public class ListUsersRequest
{
    public string CollectionId { get; set; }
    public string NextToken { get; set; }
}

public class ListUsersResponse
{
    public List<User> Users { get; set; }
    public string NextToken { get; set; }
}

public class IndexFacesRequest
{
    public string CollectionId { get; set; }
    public Image Image { get; set; }
    public string ExternalImageId { get; set; }
    public int? MaxFaces { get; set; }
}

public class IndexFacesResponse
{
    public List<FaceRecord> FaceRecords { get; set; }
}

public class AssociateFacesRequest
{
    public string CollectionId { get; set; }
    public string UserId { get; set; }
    public List<string> FaceIds { get; set; }
}

public class AssociateFacesResponse
{
}

public class ListFacesRequest
{
    public string CollectionId { get; set; }
    public string UserId { get; set; }
    public string NextToken { get; set; }
}

public class ListFacesResponse
{
    public List<Face> Faces { get; set; }
    public string NextToken { get; set; }
}

public class DeleteFacesRequest
{
    public string CollectionId { get; set; }
    public List<string> FaceIds { get; set; }
}

public class DeleteFacesResponse
{
}

/// <summary>
/// The real request also takes FaceMatchThreshold, MaxFaces and QualityFilter; none can be set
/// here, so the service defaults always apply.
/// </summary>
public class SearchFacesByImageRequest
{
    public string CollectionId { get; set; }
    public Image Image { get; set; }
}

public class SearchFacesByImageResponse
{
    public List<FaceMatch> FaceMatches { get; set; }
}
