using System.Net;
using System.Security.Cryptography.X509Certificates;

/// <summary>A certificate policy that accepts only certificates without a problem (set before ship uploads).</summary>
public class DummyPolicy : ICertificatePolicy {

	public bool CheckValidationResult(ServicePoint srvPoint, X509Certificate certificate, WebRequest request, int certificateProblem) {
		return certificateProblem == 0;
	}
}
