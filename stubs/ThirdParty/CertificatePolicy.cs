// Stand-in for the .NET Framework's System.Net.ICertificatePolicy and ServicePointManager.CertificatePolicy, which
// .NET 10 lacks. The property is a C# 14 static extension property on ServicePointManager; setting a policy makes it
// decide server certificates through ServicePointManager.ServerCertificateValidationCallback.
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace System.Net {

	public interface ICertificatePolicy {
		bool CheckValidationResult(ServicePoint srvPoint, X509Certificate certificate, WebRequest request, int certificateProblem);
	}

	public static class CertificatePolicyExtension {
		static ICertificatePolicy policy;

		extension(ServicePointManager) {
			public static ICertificatePolicy CertificatePolicy {
				get { return policy; }
				set {
					policy = value;
					ServicePointManager.ServerCertificateValidationCallback = value == null ? null : Check;
				}
			}
		}

		/// <summary>Asks the policy; the problem code is 0 when the chain had no error, else the SslPolicyErrors value.</summary>
		static bool Check(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) {
			WebRequest request = sender as WebRequest;
			ServicePoint point = request == null ? null : ServicePointManager.FindServicePoint(request.RequestUri);
			return policy.CheckValidationResult(point, certificate, request, (int)errors);
		}
	}
}
