// Stand-in for AWSSDK.Rekognition: the client, its config and its exception.
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Amazon.Rekognition.Model;
using Amazon.Runtime;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Amazon.Rekognition;

public class AmazonRekognitionConfig
{
    public string ServiceURL { get; set; }
    public RegionEndpoint RegionEndpoint { get; set; }
}

public class AmazonRekognitionException : AmazonServiceException
{
    public AmazonRekognitionException(string message, string errorCode, HttpStatusCode statusCode)
        : base(message, ErrorType.Sender, errorCode, null, statusCode)
    {
    }
}

/// <summary>
/// Sends each operation as AWS's JSON 1.1 protocol does: a POST to the service URL naming the
/// operation in X-Amz-Target, with the request's members as JSON. Requests are not signed.
/// </summary>
public class AmazonRekognitionClient
{
    private static readonly HttpClient Http = new();
    private static readonly JsonSerializerSettings Settings = new()
    {
        NullValueHandling = NullValueHandling.Ignore,
        Converters = { new Base64Converter() }
    };
    private readonly AmazonRekognitionConfig config;

    public AmazonRekognitionClient(AWSCredentials credentials, AmazonRekognitionConfig config)
    {
        this.config = config;
    }

    public Task<CreateUserResponse> CreateUserAsync(CreateUserRequest request, CancellationToken cancellationToken = default)
        => Send<CreateUserResponse>("CreateUser", request, cancellationToken);

    public Task<ListUsersResponse> ListUsersAsync(ListUsersRequest request, CancellationToken cancellationToken = default)
        => Send<ListUsersResponse>("ListUsers", request, cancellationToken);

    public Task<IndexFacesResponse> IndexFacesAsync(IndexFacesRequest request, CancellationToken cancellationToken = default)
        => Send<IndexFacesResponse>("IndexFaces", request, cancellationToken);

    public Task<AssociateFacesResponse> AssociateFacesAsync(AssociateFacesRequest request, CancellationToken cancellationToken = default)
        => Send<AssociateFacesResponse>("AssociateFaces", request, cancellationToken);

    public Task<ListFacesResponse> ListFacesAsync(ListFacesRequest request, CancellationToken cancellationToken = default)
        => Send<ListFacesResponse>("ListFaces", request, cancellationToken);

    public Task<DeleteFacesResponse> DeleteFacesAsync(DeleteFacesRequest request, CancellationToken cancellationToken = default)
        => Send<DeleteFacesResponse>("DeleteFaces", request, cancellationToken);

    public Task<SearchFacesByImageResponse> SearchFacesByImageAsync(SearchFacesByImageRequest request, CancellationToken cancellationToken = default)
        => Send<SearchFacesByImageResponse>("SearchFacesByImage", request, cancellationToken);

    private async Task<T> Send<T>(string operation, object request, CancellationToken cancellationToken)
    {
        var content = new ByteArrayContent(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request, Settings)));
        content.Headers.ContentType = new MediaTypeHeaderValue("application/x-amz-json-1.1");
        // Only ServiceURL is read, so a config that sets just RegionEndpoint gives no address,
        // whereas the real client derives the regional Rekognition endpoint from it.
        using var message = new HttpRequestMessage(HttpMethod.Post, config.ServiceURL) { Content = content };
        message.Headers.Add("X-Amz-Target", "RekognitionService." + operation);

        using var response = await Http.SendAsync(message, cancellationToken);
        var body = await response.Content.ReadAsStringAsync(cancellationToken);
        // Any failure throws at once, whereas the real client first retries throttling and server
        // errors.
        if (!response.IsSuccessStatusCode)
        {
            var error = body.StartsWith('{') ? JObject.Parse(body) : new JObject();
            throw new AmazonRekognitionException((string)error["message"] ?? body, (string)error["__type"], response.StatusCode);
        }
        return JsonConvert.DeserializeObject<T>(body, Settings);
    }

    /// <summary>
    /// Blob members (Image.Bytes) travel as base64 of the whole buffer, whatever the stream's position.
    /// </summary>
    private class Base64Converter : JsonConverter<MemoryStream>
    {
        public override void WriteJson(JsonWriter writer, MemoryStream value, JsonSerializer serializer)
            => writer.WriteValue(Convert.ToBase64String(value.ToArray()));

        public override MemoryStream ReadJson(JsonReader reader, Type objectType, MemoryStream existingValue, bool hasExistingValue, JsonSerializer serializer)
            => new MemoryStream(Convert.FromBase64String((string)reader.Value));
    }
}
