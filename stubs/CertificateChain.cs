// Stand-in for the outside component library's certificate chain, written from its callers.
using System.Security.Cryptography.X509Certificates;

namespace Rebex.Security.Certificates
{
	public class CertificateChain
	{
		internal X509Certificate2 Certificate { get; private set; }

		public static CertificateChain LoadPfx(string path, string password)
		{
			return new CertificateChain { Certificate = X509CertificateLoader.LoadPkcs12FromFile(path, password) };
		}
	}
}
