/*
 * Runs the TlsEcho program against a one-connection TLS server inside the test process. That
 * server answers with the Host header it received. The tests cover a certificate made trusted
 * through SSL_CERT_FILE, an untrusted one, and a bad argument.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Samples.Tests
{
	public class TlsEchoTests
	{
		private readonly X509Certificate2 _certificate = Programs.Localhost();

		// Serves one connection on 127.0.0.1: answers the request with the Host header it got.
		private int Serve()
		{
			// Port 0 lets the system pick a free port, which Serve returns.
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			Task.Run(() =>
			{
				using (TcpClient client = listener.AcceptTcpClient())
				using (var tls = new SslStream(client.GetStream()))
				{
					// Only one connection is served, so the listener stops once it has accepted
					// it.
					listener.Stop();
					tls.AuthenticateAsServer(_certificate);
					var reader = new StreamReader(tls);
					string line, host = null;
					// Reads request headers up to the blank line that ends them, and keeps the
					// last Host line.
					while ((line = reader.ReadLine()) != "")
						host = line.StartsWith("Host: ") ? line : host;
					tls.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\n\r\nYou sent " + host));
					// Closes TLS properly, so the client reads the whole answer and then the end
					// of the stream.
					tls.ShutdownAsync().Wait();
				}
			});
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		private ProcessStartInfo Info(int port)
		{
			return Programs.Info(Programs.Built("TlsEcho"), "localhost:" + port);
		}

		[Fact]
		public void PrintsTheAnswerOfATrustedServer()
		{
			string certificateFile = Path.GetTempFileName();
			File.WriteAllText(certificateFile, _certificate.ExportCertificatePem());
			var info = Info(Serve());
			// OpenSSL takes trusted roots from this file, so the child process trusts the
			// self-signed certificate.
			info.Environment["SSL_CERT_FILE"] = certificateFile;

			string output = Programs.Run(info);

			Assert.Contains("---RESPONSE:---", output);
			Assert.Contains("You sent Host: localhost", output);
		}

		[Fact]
		public void FailsAndLogsTheErrorWhenTheCertificateIsUntrusted()
		{
			var info = Info(Serve());
			// Without the variable only the default store is used, and it does not hold this
			// certificate.
			info.Environment.Remove("SSL_CERT_FILE");

			string output = Programs.Run(info);

			Assert.Contains("ERROR TlsClientSocket: Negotiate failed", output);
			Assert.DoesNotContain("---RESPONSE:---", output);
		}

		[Fact]
		public void PrintsTheUsageForAnArgumentWithoutAColon()
		{
			Assert.Contains("Usage: TlsEcho [host:port]", Programs.Run("TlsEcho", "localhost"));
		}
	}
}
