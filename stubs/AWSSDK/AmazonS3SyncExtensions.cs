// Stand-in for the synchronous S3 calls that only the .NET Framework build of the AWS SDK 3.7
// holds: each waits on the async call of the served AWSSDK.S3 package.
using System.Threading;

namespace Amazon.S3.Model
{
    public static class AmazonS3SyncExtensions
    {
        public static GetObjectResponse GetObject(this IAmazonS3 client, GetObjectRequest request)
        {
            return client.GetObjectAsync(request).GetAwaiter().GetResult();
        }

        public static GetObjectMetadataResponse GetObjectMetadata(this IAmazonS3 client, string bucketName, string key)
        {
            return client.GetObjectMetadataAsync(bucketName, key).GetAwaiter().GetResult();
        }

        public static ListObjectsResponse ListObjects(this IAmazonS3 client, ListObjectsRequest request)
        {
            return client.ListObjectsAsync(request).GetAwaiter().GetResult();
        }

        public static PutObjectResponse PutObject(this IAmazonS3 client, PutObjectRequest request)
        {
            return client.PutObjectAsync(request).GetAwaiter().GetResult();
        }

        public static void WriteResponseStreamToFile(this GetObjectResponse response, string filePath)
        {
            response.WriteResponseStreamToFileAsync(filePath, false, CancellationToken.None).GetAwaiter().GetResult();
        }
    }
}
