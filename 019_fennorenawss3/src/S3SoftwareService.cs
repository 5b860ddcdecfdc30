/*
 * Base class for the S3 services: it builds an S3 client from a named profile in a shared
 * credentials file and provides a logger. Subclasses call InitializeS3Client from their
 * constructors. When setup fails, Client stays null and the failure is only logged, so every
 * operation must be ready for a null client.
 */
using System;
using Amazon;
using Amazon.Runtime.CredentialManagement;
using Amazon.S3;
using Amazon.S3.Model;
using fennoren.cloud.common;
using fennoren.sydavia.common;
using fennoren.sydavia.common.Utilities;

namespace fennoren.aws.s3
{
    /// <summary>
    /// Service that establishes  a connection with a cloud storage provider - Currently Amazon S3.
    /// </summary>
    public class S3SoftwareService : SoftwareService
    {
        protected IAmazonS3 Client;
        public Func<string, ILogger> LoggerFactory { get; set; }

        /// <summary>
        /// Invokes the factory on every access, passing the runtime class name, so each subclass
        /// logs under its own name. The value is null when no factory is set, which is why every
        /// call site uses ?.
        /// </summary>
        protected ILogger Log => LoggerFactory?.Invoke(GetType().Name);

        /// <summary>
        /// Sets a connection with a s3 client
        /// </summary>
        protected void InitializeS3Client(CloudConfiguration config)
        {
            // This method never throws. Every failure is caught and logged, and Client is left
            // unassigned.
            try
            {
                var sharedFile = new SharedCredentialsFile(config.CredentialsFile);
                // When the lookup fails, profile is null, which is why the logging below uses ?.
                // on it.
                if (!sharedFile.TryGetProfile(config.CredentialsName, out CredentialProfile profile))
                {
                    Log?.Info($"CloudAddress {config.CloudAddress}");
                    Log?.Info($"CredentialsFile {config.CredentialsFile}");
                    Log?.Info($"CredentialsName {config.CredentialsName}");
                    Log?.Info($"Profile Name {profile?.Name}");
                    Log?.Info($"Region {profile?.Region}");
                    Log?.Info($"Options {profile?.Options}");
                    Log?.Info($"Description {profile?.CredentialDescription}");
                    Log?.Error($"{GetType().Name}:: !sharedFile.TryGetProfile Error; Does file and profile name exist?\r\n");
                    return;
                }

                if (!AWSCredentialsFactory.TryGetAWSCredentials(profile, sharedFile, out Amazon.Runtime.AWSCredentials awsCredentials))
                {
                    Log?.Info($"CloudAddress {config.CloudAddress}");
                    Log?.Info($"CredentialsFile {config.CredentialsFile}");
                    Log?.Info($"CredentialsName {config.CredentialsName}");
                    Log?.Info($"Profile Name {profile?.Name}");
                    Log?.Info($"Region {profile?.Region}");
                    Log?.Info($"Options {profile?.Options}");
                    Log?.Info($"Description {profile?.CredentialDescription}");
                    Log?.Error($"{GetType().Name}:: !AWSCredentialsFactory.TryGetAWSCredentials Error.");

                    return;
                }

                // Sets a 120-second read/write timeout and at most two retries, and takes the
                // region from the profile.
                var clientConfig = new AmazonS3Config
                {
                    ReadWriteTimeout = TimeSpan.FromSeconds(120),
                    MaxErrorRetry = 2,
                    RegionEndpoint = profile.Region
                };

                // Both the access key and the secret key from the profile pass through
                // PwdEncrypter.Decrypt, so the credentials file must hold them in the form that
                // method accepts.
                Client = new AmazonS3Client(
                        PwdEncrypter.Decrypt(awsCredentials.GetCredentials().AccessKey),
                        PwdEncrypter.Decrypt(awsCredentials.GetCredentials().SecretKey), clientConfig);
            }
            catch (AmazonS3Exception s3Exception)
            {
                Log?.Error(s3Exception.GetType().Name + ":: " + s3Exception.Message + "\r\n" + s3Exception.StackTrace);
            }
            catch (Exception e)
            {
                Log?.Error(e.GetType().Name + ":: " + e.Message + "\r\n" + e.StackTrace);
            }
        }
    }
}
