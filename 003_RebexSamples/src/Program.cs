/*
 * Sends one syslog message from the command line. Main first has ParseArguments fill the static
 * fields, and prints usage and exits if that fails. Otherwise it connects a SyslogClient with the
 * parsed protocol, host and port, and sends the message with Informational severity and User
 * facility. The protocol is parsed before the address because the default port depends on it.
 */
using System;
using Rebex.Net;

namespace Rebex.Samples
{
	class Program
	{
		/// <summary>
		/// Written only by the parse methods and read afterwards by Main.
		/// </summary>
		private static SyslogTransportProtocol Protocol;
		private static string Hostname;
		private static int Port;
		private static bool AcceptAll;
		private static string Message;

		static void Main(string[] args)
		{
			if (!ParseArguments(args))
			{
				ShowHelp();
				return;
			}

			using (var client = new SyslogClient())
			{
				if (AcceptAll)
				{
					// Set only when the optional fourth argument is -acceptAll.
					client.Settings.SslAcceptAllCertificates = true;
				}

				Console.WriteLine("Connecting to {0}:{1} using '{2}' protocol.", Hostname, Port, Protocol);
				client.Connect(Hostname, Port, Protocol);
				Console.WriteLine("Client connected.");

				client.Send(Message, SyslogSeverity.Informational, SyslogFacility.User);
				Console.WriteLine("Message sent.");
			}
		}

		private static bool ParseArguments(string[] args)
		{
			// Accepts three required arguments plus the optional flag.
			if (args == null || args.Length < 3 || args.Length > 4)
			{
				Console.WriteLine("ERROR: Wrong number of arguments.");
				return false;
			}

			if (!ParseProtocol(args[0]))
			{
				return false;
			}

			// Must run after ParseProtocol, since ParseAddress picks the default port from
			// Protocol.
			if (!ParseAddress(args[1]))
			{
				return false;
			}

			Message = args[2];

			if (args.Length == 4)
			{
				if (args[3].Equals("-acceptAll", StringComparison.OrdinalIgnoreCase))
				{
					AcceptAll = true;
				}
				else
				{
					Console.WriteLine("ERROR: Invalid argument '{0}'.", args[3]);
					return false;
				}
			}

			return true;
		}

		private static bool ParseProtocol(string protocol)
		{
			// Matching is case-insensitive, so "tls" selects Tls.
			switch (protocol.ToUpperInvariant())
			{
				case "UDP":
					Protocol = SyslogTransportProtocol.Udp;
					return true;
				case "TCP":
					Protocol = SyslogTransportProtocol.Tcp;
					return true;
				case "TLS":
					Protocol = SyslogTransportProtocol.Tls;
					return true;
				default:
					Console.WriteLine("ERROR: Invalid protocol.");
					return false;
			}
		}

		private static bool ParseAddress(string address)
		{
			if (address.Contains(":"))
			{
				// Exactly one colon is allowed: "localhost:6514" gives localhost and 6514, while
				// "a:1:2" splits into three parts and is rejected.
				var hostnamePort = address.Split(':');
				if (hostnamePort.Length != 2)
				{
					Console.WriteLine("ERROR: Invalid address.");
					return false;
				}

				Hostname = hostnamePort[0];
				// Only ports 1 through 65535 pass, so "0" and "70000" are rejected.
				if (!int.TryParse(hostnamePort[1], out Port) || Port <= 0 || Port > 0xFFFF)
				{
					Console.WriteLine("ERROR: Invalid port.");
					return false;
				}
			}
			else
			{
				Hostname = address;
				// With no port given, TLS defaults to 6514 and UDP or TCP to 514.
				Port = Protocol == SyslogTransportProtocol.Tls ? 6514 : 514;
			}

			return true;
		}

		private static void ShowHelp()
		{
			Console.WriteLine();
			Console.WriteLine("Usage: SyslogClient protocol host[:port] message [-acceptAll]");
			Console.WriteLine();
			Console.WriteLine("Protocol can be one of: UDP, TCP, TLS");
			Console.WriteLine();
			Console.WriteLine("Example: SyslogClient UDP localhost \"Hello World!\"");
			Console.WriteLine("Example: SyslogClient TCP localhost:514 \"Hello World!\"");
			Console.WriteLine("Example: SyslogClient TLS localhost:6514 \"Hello World!\" -acceptAll");
		}
	}
}
