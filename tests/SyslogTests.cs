/*
 * Starts the SyslogServer program under a terminal, sends to it with the SyslogClient program over
 * UDP, TCP and TLS, and checks what both of them print. The nested Server class gathers the
 * server's output as it comes, so a test can wait for a given line and then stop the server with a
 * key press. Its Dispose kills the process if a test fails first. Pfx writes a fresh self-signed
 * localhost certificate, which the server loads with the password "secret".
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Xunit;

namespace Samples.Tests
{
	// One class, so that no two tests bind the server's fixed ports at once.
	public class SyslogTests
	{
		// Runs SyslogServer in a terminal, which its Console.ReadKey needs, and waits until it has started.
		private sealed class Server : IDisposable
		{
			private readonly Process _process;
			private string _output = "";

			public Server(params string[] args)
			{
				// script -qec runs the command line under a pseudo-terminal and sends its own
				// record file to /dev/null. The program path is quoted because the whole command
				// is one shell string.
				ProcessStartInfo info = Programs.Info("script", "-qec", "'" + Programs.Built("SyslogServer") + "' " + string.Join(" ", args), "/dev/null");
				info.RedirectStandardInput = true;
				_process = Process.Start(info);
				// Lines come in on another thread, and WaitFor polls this growing string for them.
				_process.OutputDataReceived += (sender, e) => _output += e.Data + "\n";
				_process.BeginOutputReadLine();
				WaitFor("Syslog server: started.");
			}

			public void WaitFor(string text)
			{
				// Waits up to 30 seconds, and on failure shows all the output gathered so far.
				Assert.True(SpinWait.SpinUntil(() => _output.Contains(text), 30000), "No '" + text + "' in:\n" + _output);
			}

			// Presses a key and returns all that the server printed.
			public string Stop()
			{
				// Any key ends the server. WaitForExit then makes sure that the final summary is
				// in _output.
				_process.StandardInput.Write('x');
				_process.StandardInput.Flush();
				_process.WaitForExit();
				return _output;
			}

			public void Dispose()
			{
				// Kills the whole tree, so the server started under script dies with it.
				_process.Kill(true);
				_process.Dispose();
			}
		}

		private static string Pfx()
		{
			string path = Path.GetTempFileName();
			// This password must match the second argument given to Server.
			File.WriteAllBytes(path, Programs.Localhost().Export(X509ContentType.Pfx, "secret"));
			return path;
		}

		[Fact]
		public void ServerPrintsWhatTheClientSendsOverEachProtocol()
		{
			using (var server = new Server(Pfx(), "secret"))
			{
				foreach (string protocol in new[] { "UDP", "TCP", "TLS" })
				{
					// -acceptAll is needed because the server's self-signed certificate is trusted
					// by no store.
					Assert.Contains("Message sent.", Programs.Run("SyslogClient", protocol, "localhost", "hello over " + protocol, "-acceptAll"));
					server.WaitFor("hello over " + protocol);
				}
				string output = server.Stop();

				foreach (string protocol in new[] { "UDP", "TCP", "TLS" })
					Assert.Matches(@"<User\|Informational> host='" + Dns.GetHostName() + @"' app=SyslogClient\[\d+\] hello over " + protocol, output);
				Assert.Contains("Syslog server: received 3 messages", output);
			}
		}

		[Fact]
		public void TlsToAnUntrustedServerFailsAndTheServerReportsIt()
		{
			using (var server = new Server(Pfx(), "secret"))
			{
				// Without -acceptAll the client rejects the certificate and resets the connection,
				// so the server's handshake fails and it reports an error.
				Assert.DoesNotContain("Message sent.", Programs.Run("SyslogClient", "TLS", "localhost", "hello"));
				server.WaitFor("Syslog server: error occurred");
			}
		}

		[Theory]
		[InlineData("ERROR: Invalid protocol.", "FTP", "localhost", "hello")]
		[InlineData("ERROR: Invalid port.", "UDP", "localhost:70000", "hello")]
		[InlineData("ERROR: Invalid argument '-all'.", "UDP", "localhost", "hello", "-all")]
		public void ClientPrintsArgumentErrorsAndTheUsage(string error, params string[] args)
		{
			string output = Programs.Run("SyslogClient", args);

			Assert.Contains(error, output);
			Assert.Contains("Usage: SyslogClient", output);
		}

		[Fact]
		public void ServerPrintsAnUnreadablePfxAndTheUsage()
		{
			// GetTempFileName creates an empty file, which cannot be read as a PFX.
			string output = Programs.Run("SyslogServer", Path.GetTempFileName());

			Assert.Contains("ERROR: Cannot load server certificate", output);
			Assert.Contains("Usage: SyslogServer", output);
		}
	}
}
