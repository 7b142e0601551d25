/*
 * Runs a console syslog server that listens on UDP and TCP port 514, and also on TLS port 6514
 * when a PFX certificate is given on the command line. The server's event handler pushes each
 * received message into a blocking queue, and a single background task drains it, printing each
 * message and updating the counters and time marks. A key press stops the server, closes the queue
 * and waits for the task, so all queued messages are printed before the totals appear.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Rebex.Net;
using Rebex.Security.Certificates;

namespace Rebex.Samples
{
	internal class Program
	{
		/// <summary>
		/// Passes messages from the server's event threads to the one consumer task, which alone
		/// writes the counters below; Main reads them only after waiting for that task.
		/// </summary>
		private static readonly BlockingCollection<SyslogMessageReceivedEventArgs> Queue = new BlockingCollection<SyslogMessageReceivedEventArgs>();
		private static CertificateChain ServerCertificate;

		private static long MessagesReceived;
		/// <summary>
		/// Environment.TickCount milliseconds taken when the first and the latest message were
		/// processed, not received; both stay null until a message arrives.
		/// </summary>
		private static int? FirstMessageTimestamp;
		private static int? LastMessageTimestamp;

		/// <summary>
		/// This sample shows how to write a simple in-process syslog server.
		/// </summary>
		private static void Main(string[] args)
		{
			// process command-line arguments
			if (!ParseArguments(args))
			{
				ShowHelp();
				return;
			}

			// create syslog server
			SyslogServer server = new SyslogServer();

			// bind to standard ports
			server.Bind(514, SyslogTransportProtocol.Udp);
			server.Bind(514, SyslogTransportProtocol.Tcp);

			// bind TLS (we need certificate)
			if (ServerCertificate != null)
			{
				// This binding exists only if a certificate loaded, and the certificate is set
				// before Start.
				server.Bind(6514, SyslogTransportProtocol.Tls);
				server.Settings.TlsParameters.Certificate = ServerCertificate;
			}

			// specify handler of syslog messages
			server.MessageReceived += (s, e) => Queue.Add(e);

			// specify error handler
			server.ErrorOccurred += (s, e) => Console.WriteLine("Syslog server: error occurred (on {0}): {1}", e.RemoteEndPoint, e.Error);

			// start a server
			Console.WriteLine("Syslog server: starting...");
			foreach (SyslogBinding binding in server.Bindings)
				Console.WriteLine("Syslog server: listening on {0}://{1}", binding.Protocol, binding.EndPoint);
			server.Start();
			Console.WriteLine("Syslog server: started.");

			// start a worker
			Task consumer = Task.Factory.StartNew(ConsumeSyslogMessages);

			// wait a while
			Console.WriteLine(" *** Press any key to stop the server *** ");
			Console.ReadKey();
			Console.WriteLine();

			// stop the server
			Console.WriteLine("Syslog server: stopping...");
			server.Stop();
			Console.WriteLine("Syslog server: stopped.");

			// wait till pending messages are processed
			Queue.CompleteAdding();
			// CompleteAdding runs after Stop, so the handler adds nothing more; the consuming loop
			// then ends once the queue is empty, and this wait returns after the last message is
			// printed.
			consumer.Wait();

			// show stats
			if (MessagesReceived > 1)
			{
				// More than one message means both marks are set. For example, marks at 1000 and
				// 3500 give 2.5 s, and with 10 messages the next line prints 4 messages/sec.
				TimeSpan duration = TimeSpan.FromMilliseconds(LastMessageTimestamp.Value - FirstMessageTimestamp.Value);

				Console.WriteLine("Syslog server: received {0} messages, processed during {1}.", MessagesReceived, duration);
				Console.WriteLine("Syslog server: speed approx. {0:0.##} messages/sec.", MessagesReceived / duration.TotalSeconds);
			}
			else if (MessagesReceived == 1)
				Console.WriteLine("Syslog server: received 1 message.");
			else
				Console.WriteLine("Syslog server: received 0 messages.");
		}

		private static void ConsumeSyslogMessages()
		{
			// Blocks while the queue is empty and ends only when adding is complete and no items
			// remain.
			foreach (SyslogMessageReceivedEventArgs e in Queue.GetConsumingEnumerable())
			{
				ProcessSyslogMessage(e.Message, e.RemoteEndPoint, e.ReceivedTime);
			}
		}

		private static void ProcessSyslogMessage(SyslogMessage message, IPEndPoint ep, DateTime received)
		{
			// store time mark
			LastMessageTimestamp = Environment.TickCount;
			// Only the first processed message sets the start mark.
			if (FirstMessageTimestamp == null)
				FirstMessageTimestamp = LastMessageTimestamp;

			MessagesReceived++;

			Console.WriteLine(" [{0:s}] received syslog message from {1} <{2}|{3}> host='{4}' app={5}[{6}] {7}", received,
				ep, message.Facility, message.Severity, message.Hostname ?? "-", message.ApplicationName, message.ProcessId ?? "-", message.Text);
		}

		#region Initialization

		static bool ParseArguments(string[] args)
		{
			// no arguments is ok
			if (args == null || args.Length == 0)
				return true;

			// wrong number of arguments
			if (args.Length > 2)
			{
				Console.WriteLine("ERROR: Wrong number of arguments.");
				return false;
			}

			// process mandatory parameters
			string pfxPath = args[0];
			// A missing password becomes an empty string.
			string pfxPassword = args.Length > 1 ? args[1] : String.Empty;

			try
			{
				// Success enables the TLS binding in Main; on failure Main shows help and exits.
				ServerCertificate = CertificateChain.LoadPfx(pfxPath, pfxPassword);
				return true;
			}
			catch (Exception e)
			{
				Console.WriteLine("ERROR: Cannot load server certificate: {0}", e.Message);
				return false;
			}
		}

		static void ShowHelp()
		{
			Console.WriteLine();
			Console.WriteLine("Usage: SyslogServer [pfxPath [pfxPassword]]");
			Console.WriteLine();
			Console.WriteLine("Example: SyslogServer");
			Console.WriteLine("Example: SyslogServer c:\\data\\server.pfx");
			Console.WriteLine("Example: SyslogServer c:\\data\\server.pfx TopSecret");
		}

		#endregion
	}
}
