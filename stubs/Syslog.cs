// Stand-in for the outside component library's syslog types, written from their callers.
using System;
using System.Net;
using Rebex.Security.Certificates;

namespace Rebex.Net
{
	public enum SyslogTransportProtocol
	{
		Udp,
		Tcp,
		Tls
	}

	// RFC 5424 numbers.
	public enum SyslogSeverity
	{
		/// <summary>
		/// This stub names one of the eight RFC 5424 severities, and SyslogFacility one of its
		/// facilities, unlike the library, which names all of them; Parse casts any other number to
		/// an unnamed value, which prints as digits.
		/// </summary>
		Informational = 6
	}

	// RFC 5424 numbers.
	public enum SyslogFacility
	{
		User = 1
	}

	public class SyslogMessage
	{
		public SyslogFacility Facility { get; private set; }
		public SyslogSeverity Severity { get; private set; }
		public string Hostname { get; private set; }
		public string ApplicationName { get; private set; }
		public string ProcessId { get; private set; }
		public string Text { get; private set; }

		// Parses an RFC 5424 message: <PRI>VERSION TIMESTAMP HOSTNAME APP-NAME PROCID MSGID STRUCTURED-DATA [MSG].
		internal static SyslogMessage Parse(string message)
		{
			int end = message.IndexOf('>');
			string[] fields = message.Substring(end + 1).Split(' ', 7);
			if (!message.StartsWith("<") || fields.Length < 7)
				throw new FormatException("Not an RFC 5424 syslog message: " + message);
			int priority = int.Parse(message.Substring(1, end - 1));

			// STRUCTURED-DATA is "-" or elements in brackets, whose quoted values may hold spaces and escaped quotes.
			string rest = fields[6];
			bool quoted = false, inElement = false;
			int i = 0;
			for (; i < rest.Length && (inElement || rest[i] != ' '); i++)
			{
				if (rest[i] == '\\')
					i++;
				else if (rest[i] == '"')
					quoted = !quoted;
				else if (!quoted && (rest[i] == '[' || rest[i] == ']'))
					inElement = rest[i] == '[';
			}

			return new SyslogMessage
			{
				Facility = (SyslogFacility)(priority / 8),
				Severity = (SyslogSeverity)(priority % 8),
				Hostname = Nil(fields[2]),
				ApplicationName = Nil(fields[3]),
				ProcessId = Nil(fields[4]),
				Text = i < rest.Length ? rest.Substring(i + 1).TrimStart('\uFEFF') : null,
			};
		}

		private static string Nil(string field)
		{
			return field == "-" ? null : field;
		}
	}

	public class SyslogBinding
	{
		public SyslogTransportProtocol Protocol { get; internal set; }
		public IPEndPoint EndPoint { get; internal set; }
	}

	public class SyslogMessageReceivedEventArgs : EventArgs
	{
		public SyslogMessage Message { get; internal set; }
		public IPEndPoint RemoteEndPoint { get; internal set; }
		public DateTime ReceivedTime { get; internal set; }
	}

	public class SyslogErrorEventArgs : EventArgs
	{
		public IPEndPoint RemoteEndPoint { get; internal set; }
		public Exception Error { get; internal set; }
	}

	public class SyslogClientSettings
	{
		public bool SslAcceptAllCertificates { get; set; }
	}

	public class SyslogServerSettings
	{
		public TlsParameters TlsParameters { get; } = new TlsParameters();
	}

	public class TlsParameters
	{
		public CertificateChain Certificate { get; set; }
	}
}
