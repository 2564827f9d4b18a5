/*
 * Wraps the Rekognition and S3 calls used for face sign-in. A photo is stored in the bucket under
 * its file name and indexed into the collection with that name as ExternalImageId, and its face is
 * then associated with a Rekognition user. The listing calls follow NextToken until it comes back
 * empty and gather every page into one list. Each instance keeps its own two clients once they are
 * made, so later changes to AWSConstants reach only new instances.
 */
using Amazon;
using Amazon.Rekognition;
using Amazon.Rekognition.Model;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Model;
using System.Text.RegularExpressions;
using ZenvoLix.Constants;
using ZenvoLix.Models;

namespace ZenvoLix.Helpers
{
    /// <summary>
    /// Employee faces (Rekognition collection and users) and photos (S3 bucket). The clients are
    /// made on first use, from the AWSConstants in force then.
    /// </summary>
    public class AWSHelper
    {
        private AmazonRekognitionClient rekognition;
        private AmazonS3Client s3;

        /// <summary>
        /// Any non-empty ServiceUrl sends both clients to that address, and the region is then
        /// unused.
        /// </summary>
        private static bool Local => !string.IsNullOrEmpty(AWSConstants.ServiceUrl);
        private static AWSCredentials Credentials => new BasicAWSCredentials(AWSConstants.AccessKeyId, AWSConstants.SecretAccessKey);
        private static RegionEndpoint Region => RegionEndpoint.GetBySystemName(AWSConstants.Region);

        private AmazonRekognitionClient Rekognition => rekognition ??= new AmazonRekognitionClient(Credentials, Local
            ? new AmazonRekognitionConfig { ServiceURL = AWSConstants.ServiceUrl }
            : new AmazonRekognitionConfig { RegionEndpoint = Region });

        /// <summary>
        /// ForcePathStyle puts the bucket in the URL path (host/bucket/key) instead of in the host
        /// name, which a host such as localhost can't serve as a subdomain.
        /// </summary>
        private AmazonS3Client S3 => s3 ??= new AmazonS3Client(Credentials, Local
            ? new AmazonS3Config { ServiceURL = AWSConstants.ServiceUrl, ForcePathStyle = true }
            : new AmazonS3Config { RegionEndpoint = Region });

        public async Task<List<User>> ListUsersInCollection()
        {
            var users = new List<User>();
            string token = null;
            do
            {
                var page = await Rekognition.ListUsersAsync(new ListUsersRequest { CollectionId = AWSConstants.CollectionId, NextToken = token });
                users.AddRange(page.Users ?? new List<User>());
                token = page.NextToken;
            }
            while (!string.IsNullOrEmpty(token));
            return users;
        }

        /// <summary>
        /// A user that already exists is left as it is.
        /// </summary>
        public async Task CreateUser(string userId)
        {
            try
            {
                // Only the two conflict codes are swallowed; every other error still reaches the
                // caller.
                await Rekognition.CreateUserAsync(new CreateUserRequest { CollectionId = AWSConstants.CollectionId, UserId = userId });
            }
            catch (AmazonRekognitionException e) when (e.ErrorCode is "ConflictException" or "ResourceAlreadyExistsException")
            {
            }
        }

        public async Task DeleteAllFaces(string userId)
        {
            // An empty id would list, and delete, every face of the collection.
            if (!string.IsNullOrEmpty(userId))
            {
                // This lists only this user's faces and deletes them in one request; if none are
                // found, no delete call is made.
                await DeleteFaces((await ListFaces(userId)).Faces);
            }
        }

        /// <summary>
        /// Deletes the faces indexed from one photo: IndexFaces stores the file name as ExternalImageId.
        /// </summary>
        public async Task DeleteFaces(string fileName, string userId)
        {
            // The user's faces are filtered here by ExternalImageId, so a file name that matches
            // none deletes nothing.
            await DeleteFaces((await ListFaces(userId)).Faces.Where(face => face.ExternalImageId == fileName));
        }

        /// <summary>
        /// Stores the photo in the bucket, indexes its face and associates it with the user; false
        /// when no face was found in it.
        /// </summary>
        public async Task<bool> UploadAndIndexPhoto(string userId, Stream stream, string fileName)
        {
            // The stream is read once into bytes so that S3 and Rekognition each get a fresh
            // MemoryStream at position 0; one shared stream would be at its end after the upload.
            var buffer = new MemoryStream();
            await stream.CopyToAsync(buffer);
            var bytes = buffer.ToArray();

            // The object is stored before indexing, so a photo in which no face is found stays in
            // the bucket after false is returned.
            await S3.PutObjectAsync(new PutObjectRequest { BucketName = AWSConstants.BucketName, Key = fileName, InputStream = new MemoryStream(bytes), ContentType = "image/jpeg" });
            var indexed = await Rekognition.IndexFacesAsync(new IndexFacesRequest
            {
                CollectionId = AWSConstants.CollectionId,
                Image = new Amazon.Rekognition.Model.Image { Bytes = new MemoryStream(bytes) },
                ExternalImageId = fileName,
                MaxFaces = 1
            });
            // With MaxFaces = 1, Rekognition indexes at most the largest face, so faceIds holds
            // zero or one id.
            var faceIds = (indexed.FaceRecords ?? new List<FaceRecord>()).Select(record => record.Face.FaceId).ToList();
            if (faceIds.Count == 0)
            {
                return false;
            }
            await Rekognition.AssociateFacesAsync(new AssociateFacesRequest { CollectionId = AWSConstants.CollectionId, UserId = userId, FaceIds = faceIds });
            return true;
        }

        /// <summary>
        /// Lowercases the value, then drops every character outside a-z, 0-9, _, ., - and :. For
        /// example, "Ana Lee #7" becomes "analee7", and an input made only of dropped characters
        /// becomes empty.
        /// </summary>
        public string SanitizeToAwsId(string value)
        {
            return Regex.Replace(value.ToLowerInvariant(), @"[^a-z0-9_.\-:]", "");
        }

        public Task<ListFacesResponse> RecognizeUsersInCollection()
        {
            // A null user id lists every face in the collection.
            return ListFaces(null);
        }

        public Task<ListFacesResponse> ListUserFaces(string userId)
        {
            return ListFaces(userId);
        }

        /// <summary>
        /// Null when the search fails, e.g. when the image shows no face.
        /// </summary>
        public async Task<SearchFacesByImageResponse> FindFace(Amazon.Rekognition.Model.Image image)
        {
            // Every exception, including network and credential errors, turns into null, so
            // callers can't tell these apart from an image with no face.
            try
            {
                return await Rekognition.SearchFacesByImageAsync(new SearchFacesByImageRequest { CollectionId = AWSConstants.CollectionId, Image = image });
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<List<EmployeePhoto>> PopulatePreSignedUrlsAsync(List<EmployeePhoto> photos)
        {
            foreach (var photo in photos)
            {
                // Each URL is signed on the device and stays valid for one hour; the photos are
                // changed in place and the same list is returned.
                photo.url = await S3.GetPreSignedURLAsync(new GetPreSignedUrlRequest
                {
                    BucketName = AWSConstants.BucketName,
                    Key = photo.filename,
                    Verb = HttpVerb.GET,
                    Expires = DateTime.UtcNow.AddHours(1)
                });
            }
            return photos;
        }

        /// <summary>
        /// All pages of the collection's faces, or of one user's faces when userId is given.
        /// </summary>
        private async Task<ListFacesResponse> ListFaces(string userId)
        {
            // Faces starts as an empty list, so callers can filter it even when no face exists;
            // NextToken of the result stays null.
            var all = new ListFacesResponse { Faces = new List<Face>() };
            string token = null;
            do
            {
                var page = await Rekognition.ListFacesAsync(new ListFacesRequest { CollectionId = AWSConstants.CollectionId, UserId = userId, NextToken = token });
                all.Faces.AddRange(page.Faces ?? new List<Face>());
                token = page.NextToken;
            }
            while (!string.IsNullOrEmpty(token));
            return all;
        }

        private async Task DeleteFaces(IEnumerable<Face> faces)
        {
            var faceIds = faces.Select(face => face.FaceId).ToList();
            // Rekognition requires at least one face id, so an empty list makes no call.
            if (faceIds.Count > 0)
            {
                await Rekognition.DeleteFacesAsync(new DeleteFacesRequest { CollectionId = AWSConstants.CollectionId, FaceIds = faceIds });
            }
        }
    }
}
