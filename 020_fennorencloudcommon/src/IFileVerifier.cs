using System.Security.Cryptography.X509Certificates;

namespace fennoren.cloud.common
{
	/// <summary>
	/// Manual File Verifier
	/// </summary>
	public interface IFileVerifier
	{
		/// <summary>
		/// Verify hash of file from cloud storage to certificate.
		/// </summary>
		bool VerifyIntegrity(string hash, string filePath);
		/// <summary>
		/// Verifies certificate check
		/// </summary>
		bool IsCertificateValid(params string[] files);
	}
}
