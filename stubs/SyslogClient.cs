// Stand-in for the outside component library's syslog client, written from its callers.
// It sends RFC 5424 messages over UdpClient, TcpClient or SslStream.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;

namespace Rebex.Net
{
	public class SyslogClient : IDisposable
	{
		private UdpClient _udp;
		private TcpClient _tcp;
		private Stream _stream;

		public SyslogClientSettings Settings { get; } = new SyslogClientSettings();

		public void Connect(string host, int port, SyslogTransportProtocol protocol)
		{
			if (protocol == SyslogTransportProtocol.Udp)
			{
				_udp = new UdpClient(host, port);
				return;
			}

			_tcp = new TcpClient(host, port);
			_stream = _tcp.GetStream();
			if (protocol == SyslogTransportProtocol.Tls)
			{
				// The server's certificate is validated the standard way unless all are accepted. SslStream rejects it
				// only after the handshake, with no alert: resetting the connection tells the server that it failed.
				var tls = new SslStream(_stream, false, (sender, certificate, chain, errors) =>
				{
					if (errors == SslPolicyErrors.None || Settings.SslAcceptAllCertificates)
						return true;
					_tcp.Client.Close(0);
					return false;
				});
				_stream = tls;
				tls.AuthenticateAsClient(host);
			}
		}

		// UDP sends one datagram a message; TCP and TLS frame each message by RFC 6587 octet counting.
		public void Send(string text, SyslogSeverity severity, SyslogFacility facility)
		{
			using (Process process = Process.GetCurrentProcess())
			{
				byte[] message = Encoding.UTF8.GetBytes(string.Format("<{0}>1 {1:yyyy-MM-dd'T'HH:mm:ss.ffffffzzz} {2} {3} {4} - - {5}",
					(int)facility * 8 + (int)severity, DateTimeOffset.Now, Dns.GetHostName(), process.ProcessName, process.Id, text));
				if (_udp != null)
				{
					_udp.Send(message);
					return;
				}
				_stream.Write(Encoding.ASCII.GetBytes(message.Length + " "));
				_stream.Write(message);
			}
		}

		public void Dispose()
		{
			_udp?.Dispose();
			_stream?.Dispose();
			_tcp?.Dispose();
		}
	}
}
