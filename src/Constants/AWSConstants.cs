namespace ZenvoLix.Constants
{
    /// <summary>
    /// AWS settings read by AWSHelper when it first makes its clients, so a host may set them before
    /// the app starts. The credentials are not kept in this source: the device build fills them from
    /// its deployment. An empty ServiceUrl means the real AWS endpoints of Region.
    /// </summary>
    public static class AWSConstants
    {
        public static string Region { get; set; } = "us-east-1";
        public static string CollectionId { get; set; } = "zenvolix-faces";
        public static string BucketName { get; set; } = "zenvolix-faces";
        public static string AccessKeyId { get; set; } = "";
        public static string SecretAccessKey { get; set; } = "";
        public static string ServiceUrl { get; set; } = "";
    }
}
