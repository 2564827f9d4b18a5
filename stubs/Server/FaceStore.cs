// Stand-in for Rekognition's collections: users and faces, matched by colour histograms instead of faces.
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using SkiaSharp;

namespace ZenvoLix.Server;

class FaceStore
{
    static readonly JsonSerializerOptions Json = new() { DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull };
    const string AwsJson = "application/x-amz-json-1.1";

    readonly Dictionary<string, Collection> collections = new();
    readonly Collection seeded = new();

    class Collection
    {
        public List<string> Users { get; } = new();
        public List<Face> Faces { get; } = new();
    }

    record Face
    {
        public string FaceId { get; set; }
        public string ExternalImageId { get; set; }
        public string ImageId { get; set; }
        public string UserId { get; set; }
        public float Confidence { get; set; }
        [JsonIgnore]
        public double[] Histogram { get; set; }
    }

    /// <summary>
    /// Adds a face, associated with its user, to the faces every new collection starts with.
    /// </summary>
    public void Seed(string userId, string externalImageId, byte[] image)
    {
        if (!seeded.Users.Contains(userId))
            seeded.Users.Add(userId);
        var face = Index(image, externalImageId);
        face.UserId = userId;
        seeded.Faces.Add(face);
    }

    public IResult Handle(string operation, JsonNode body)
    {
        var id = (string)body["CollectionId"];
        // Unlike Rekognition, which rejects an unknown CollectionId with
        // ResourceNotFoundException, any id is accepted here.
        if (!collections.TryGetValue(id, out var c))
        {
            // Created on first use, as a copy of the seed.
            collections[id] = c = new Collection();
            c.Users.AddRange(seeded.Users);
            c.Faces.AddRange(seeded.Faces.Select(f => f with { }));
        }
        var userId = (string)body["UserId"];
        var faceIds = body["FaceIds"]?.AsArray().Select(f => (string)f).ToList();

        switch (operation)
        {
            case "CreateUser":
                // An existing user is kept: the call is idempotent.
                if (!c.Users.Contains(userId))
                    c.Users.Add(userId);
                return Ok(new { });
            case "ListUsers":
                return Ok(new { Users = c.Users.Select(u => new { UserId = u, UserStatus = "ACTIVE" }) });
            case "IndexFaces":
                var face = Index(Bytes(body), (string)body["ExternalImageId"]);
                if (face != null)
                    c.Faces.Add(face);
                // Indexes at most one face per image, where Rekognition records every face it
                // detects, up to MaxFaces.
                return Ok(new { FaceRecords = new[] { new { Face = face } }.Where(r => r.Face != null), UnindexedFaces = Array.Empty<object>() });
            case "AssociateFaces":
                if (!c.Users.Contains(userId))
                    return Error("ResourceNotFoundException", $"User {userId} does not exist in the collection.");
                var found = c.Faces.Where(f => faceIds.Contains(f.FaceId)).ToList();
                // A face already associated with another user is moved to this one, where
                // Rekognition reports it as an unsuccessful association.
                found.ForEach(f => f.UserId = userId);
                return Ok(new
                {
                    AssociatedFaces = found.Select(f => new { f.FaceId }),
                    UnsuccessfulFaceAssociations = Missing(faceIds, found),
                    UserStatus = "ACTIVE"
                });
            case "ListFaces":
                // Returns all matching faces at once, ignoring MaxResults and NextToken.
                return Ok(new { Faces = c.Faces.Where(f => userId == null || f.UserId == userId) });
            case "DeleteFaces":
                var deleted = c.Faces.Where(f => faceIds.Contains(f.FaceId)).ToList();
                c.Faces.RemoveAll(deleted.Contains);
                return Ok(new { DeletedFaces = deleted.Select(f => f.FaceId), UnsuccessfulFaceDeletions = Missing(faceIds, deleted) });
            case "SearchFacesByImage":
                var histogram = Histogram(Bytes(body));
                if (histogram == null)
                    return Error("InvalidParameterException", "There are no faces in the image.");
                var threshold = (double?)body["FaceMatchThreshold"] ?? 80;
                var matches = c.Faces
                    .Select(f => new { Similarity = Similarity(histogram, f.Histogram), Face = f })
                    .Where(m => m.Similarity >= threshold)
                    .OrderByDescending(m => m.Similarity)
                    .Take((int?)body["MaxFaces"] ?? int.MaxValue);
                // SearchedFaceConfidence is a fixed value rather than a detection score.
                return Ok(new { SearchedFaceConfidence = 99.9f, FaceMatches = matches });
            default:
                return Error("UnknownOperationException", $"Unknown operation {operation}.");
        }
    }

    static IResult Ok(object value) => Results.Json(value, Json, AwsJson);

    static IResult Error(string type, string message) => Results.Json(new Dictionary<string, string> { ["__type"] = type, ["message"] = message }, Json, AwsJson, 400);

    static IEnumerable<object> Missing(List<string> faceIds, List<Face> found)
        => faceIds.Except(found.Select(f => f.FaceId)).Select(f => new { FaceId = f, Reasons = new[] { "FACE_NOT_FOUND" } });

    static byte[] Bytes(JsonNode body) => Convert.FromBase64String((string)body["Image"]["Bytes"]);

    static Face Index(byte[] image, string externalImageId)
    {
        var histogram = Histogram(image);
        if (histogram == null)
            return null;
        return new Face
        {
            FaceId = Guid.NewGuid().ToString(),
            ImageId = Guid.NewGuid().ToString(),
            ExternalImageId = externalImageId,
            Confidence = 99.9f,
            Histogram = histogram
        };
    }

    /// <summary>
    /// The share of 8x8-pixel cells per colour bin (4 levels per channel) of their average colour.
    /// Cell averages keep JPEG noise out, and a quarter turn only moves cells, so the rotated
    /// capture gives the same histogram. Null when the image does not decode or one bin holds more
    /// than 95% of the cells (nearly one colour: no face).
    /// </summary>
    static double[] Histogram(byte[] image)
    {
        using var bitmap = SKBitmap.Decode(image);
        if (bitmap == null)
            return null;
        int width = bitmap.Width, columns = (width + 7) / 8, cells = columns * ((bitmap.Height + 7) / 8);
        var sums = new long[cells, 4];
        var pixels = bitmap.Pixels;
        for (int i = 0; i < pixels.Length; i++)
        {
            int cell = i / width / 8 * columns + i % width / 8;
            sums[cell, 0] += pixels[i].Red;
            sums[cell, 1] += pixels[i].Green;
            sums[cell, 2] += pixels[i].Blue;
            sums[cell, 3]++;
        }
        var histogram = new double[64];
        for (int cell = 0; cell < cells; cell++)
        {
            long n = sums[cell, 3] * 64;
            histogram[sums[cell, 0] / n * 16 + sums[cell, 1] / n * 4 + sums[cell, 2] / n] += 1.0 / cells;
        }
        return histogram.Max() > 0.95 ? null : histogram;
    }

    /// <summary>
    /// Histogram intersection in percent.
    /// </summary>
    static double Similarity(double[] a, double[] b) => Math.Round(100 * a.Zip(b, Math.Min).Sum(), 4);
}
