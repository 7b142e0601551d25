using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Samples.Tests
{
	// Runs the built programs, which the project references copy beside the tests, as their users do.
	static class Programs
	{
		public static ProcessStartInfo Info(string file, params string[] args)
		{
			var info = new ProcessStartInfo(file) { RedirectStandardOutput = true, RedirectStandardError = true };
			foreach (string arg in args)
				info.ArgumentList.Add(arg);
			return info;
		}

		// The path of a built program.
		public static string Built(string program)
		{
			return Path.Combine(AppContext.BaseDirectory, program);
		}

		public static string Run(string program, params string[] args)
		{
			return Run(Info(Built(program), args));
		}

		// Returns what the program printed to its output and error streams once it has ended.
		public static string Run(ProcessStartInfo info)
		{
			using (Process process = Process.Start(info))
			{
				var error = process.StandardError.ReadToEndAsync();
				string output = process.StandardOutput.ReadToEnd();
				process.WaitForExit();
				return output + error.Result;
			}
		}

		// A self-signed certificate for localhost, with its private key.
		public static X509Certificate2 Localhost()
		{
			using (ECDsa key = ECDsa.Create(ECCurve.NamedCurves.nistP256))
			{
				var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256);
				var names = new SubjectAlternativeNameBuilder();
				names.AddDnsName("localhost");
				request.CertificateExtensions.Add(names.Build());
				return request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
			}
		}
	}
}
