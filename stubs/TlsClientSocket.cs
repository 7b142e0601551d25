// Stand-in for the outside component library's TLS client socket, written from its callers.
// TCP and TLS are handed on to TcpClient and SslStream.
using System;
using System.Net.Security;
using System.Net.Sockets;

namespace Rebex.Net
{
	public class TlsClientSocket : IDisposable
	{
		private TcpClient _tcp;
		private SslStream _tls;
		private string _host;

		public ConsoleLogWriter LogWriter { get; set; }

		public void Connect(string host, int port)
		{
			_host = host;
			Logged("Connect", () => _tcp = new TcpClient(host, port));
		}

		// Negotiates TLS for the host name given to Connect; the server's certificate is validated the platform's standard way.
		public void Negotiate()
		{
			Logged("Negotiate", () =>
			{
				_tls = new SslStream(_tcp.GetStream());
				_tls.AuthenticateAsClient(_host);
			});
		}

		public void Send(byte[] buffer)
		{
			_tls.Write(buffer);
		}

		// Returns the count of bytes read, 0 at the end of the stream.
		public int Receive(byte[] buffer)
		{
			return _tls.Read(buffer, 0, buffer.Length);
		}

		public void Dispose()
		{
			_tls?.Dispose();
			_tcp?.Dispose();
		}

		private void Logged(string operation, Action action)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				LogWriter?.Write(LogLevel.Error, "TlsClientSocket", operation + " failed: " + e.Message);
				throw;
			}
		}
	}
}
