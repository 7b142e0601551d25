// Stand-in for the outside component library's syslog server, written from its callers.
// It listens with UdpClient and TcpListener, and serves TLS with SslStream.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Rebex.Net
{
	public class SyslogServer
	{
		// Listeners and open connections, closed by Stop.
		private readonly List<IDisposable> _open = new List<IDisposable>();
		private volatile bool _running;

		public SyslogServerSettings Settings { get; } = new SyslogServerSettings();
		public List<SyslogBinding> Bindings { get; } = new List<SyslogBinding>();

		public event EventHandler<SyslogMessageReceivedEventArgs> MessageReceived;
		public event EventHandler<SyslogErrorEventArgs> ErrorOccurred;

		public void Bind(int port, SyslogTransportProtocol protocol)
		{
			Bindings.Add(new SyslogBinding { Protocol = protocol, EndPoint = new IPEndPoint(IPAddress.Any, port) });
		}

		public void Start()
		{
			_running = true;
			foreach (SyslogBinding binding in Bindings)
			{
				if (binding.Protocol == SyslogTransportProtocol.Udp)
				{
					var udp = new UdpClient(binding.EndPoint);
					Open(udp);
					Loop(() =>
					{
						var remote = new IPEndPoint(IPAddress.Any, 0);
						byte[] datagram = udp.Receive(ref remote);
						Receive(Encoding.UTF8.GetString(datagram), remote);
					});
				}
				else
				{
					var listener = new TcpListener(binding.EndPoint);
					listener.Start();
					Open(listener);
					bool tls = binding.Protocol == SyslogTransportProtocol.Tls;
					Loop(() =>
					{
						TcpClient client = listener.AcceptTcpClient();
						Open(client);
						Task.Factory.StartNew(() => Serve(client, tls), TaskCreationOptions.LongRunning);
					});
				}
			}
		}

		public void Stop()
		{
			_running = false;
			lock (_open)
			{
				_open.ForEach(item => item.Dispose());
				_open.Clear();
			}
		}

		private void Open(IDisposable item)
		{
			lock (_open)
				_open.Add(item);
		}

		// Repeats a step in the background until the server stops; a failed step raises ErrorOccurred.
		private void Loop(Action step)
		{
			Task.Factory.StartNew(() =>
			{
				while (_running)
				{
					try
					{
						step();
					}
					catch (Exception e)
					{
						Error(null, e);
					}
				}
			}, TaskCreationOptions.LongRunning);
		}

		// Receives the messages of one connection until it ends or fails.
		private void Serve(TcpClient client, bool tls)
		{
			var remote = (IPEndPoint)client.Client.RemoteEndPoint;
			try
			{
				Stream stream = client.GetStream();
				if (tls)
				{
					var tlsStream = new SslStream(stream);
					tlsStream.AuthenticateAsServer(Settings.TlsParameters.Certificate.Certificate);
					stream = tlsStream;
				}
				stream = new BufferedStream(stream);
				for (string message = Read(stream); message != null; message = Read(stream))
					Receive(message, remote);
			}
			catch (Exception e)
			{
				Error(remote, e);
			}
			finally
			{
				lock (_open)
					_open.Remove(client);
				client.Dispose();
			}
		}

		// Reads one message, framed by RFC 6587 octet counting or ended by LF; null at the end of the stream.
		private static string Read(Stream stream)
		{
			int next = stream.ReadByte();
			if (next < 0)
				return null;
			if (char.IsAsciiDigit((char)next))
			{
				int length = 0;
				for (; next != ' '; next = stream.ReadByte())
				{
					if (!char.IsAsciiDigit((char)next))
						throw new InvalidDataException("Invalid octet count.");
					length = checked(length * 10 + next - '0');
				}
				byte[] message = new byte[length];
				stream.ReadExactly(message);
				return Encoding.UTF8.GetString(message);
			}
			var line = new MemoryStream();
			for (; next >= 0 && next != '\n'; next = stream.ReadByte())
				line.WriteByte((byte)next);
			return Encoding.UTF8.GetString(line.ToArray());
		}

		private void Receive(string message, IPEndPoint remote)
		{
			try
			{
				var args = new SyslogMessageReceivedEventArgs { Message = SyslogMessage.Parse(message), RemoteEndPoint = remote, ReceivedTime = DateTime.Now };
				MessageReceived?.Invoke(this, args);
			}
			catch (Exception e)
			{
				Error(remote, e);
			}
		}

		private void Error(IPEndPoint remote, Exception error)
		{
			if (_running)
				ErrorOccurred?.Invoke(this, new SyslogErrorEventArgs { RemoteEndPoint = remote, Error = error });
		}
	}
}
