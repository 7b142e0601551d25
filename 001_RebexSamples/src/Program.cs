/*
 * Connects to a host over TLS, sends one HTTP GET for the root path and prints the raw response to
 * the console. The target comes from a single "host:port" argument or defaults to a fixed test
 * server.
 */
using System;
using System.Text;

using Rebex;
using Rebex.Net;

namespace Rebex.Samples
{
    internal class Program
    {
        static void Main(string[] args)
        {
            // parse arguments
            string arg;
            if (args.Length == 0)
            {
                arg = "test.rebex.net:443";
            }
            else
            {
                arg = args[0];
                // Arguments starting with a dash or lacking a colon print usage and exit; with
                // extra colons, only the first two fields are used.
                if (arg.StartsWith("-") || !arg.Contains(":"))
                {
                    Console.WriteLine("Usage: TlsEcho [host:port]");
                    Console.WriteLine("Example: TlsEcho test.rebex.net:443");
                    return;
                }
            }

            string[] parts = arg.Split(':');
            string hostname = parts[0];
            // A non-numeric port makes Convert.ToInt32 throw FormatException.
            int port = Convert.ToInt32(parts[1]);

            using (TlsClientSocket socket = new TlsClientSocket())
            {
                // Log errors to the console
                socket.LogWriter = new ConsoleLogWriter(LogLevel.Error);

                // connect and negotiate TLS/SSL
                socket.Connect(hostname, port);
                // The request is sent only after the TLS handshake completes.
                socket.Negotiate();

                // send a simple HTTP request
                string request = "GET / HTTP/1.1\r\n" +
                    "Host: {0}\r\n" +
                    "Connection: close\r\n\r\n"; 

                byte[] bytes = Encoding.ASCII.GetBytes(String.Format(request, hostname));
                socket.Send(bytes);

                // receive the response
                Console.WriteLine("---RESPONSE:---");
                byte[] buffer = new byte[4096];
                int count = socket.Receive(buffer);
                // A zero-byte read marks the end of the stream, which the "Connection: close"
                // header asks the server to produce.
                while (count > 0)
                {
                    Console.Write(Encoding.UTF8.GetString(buffer, 0, count));
                    count = socket.Receive(buffer);
                }

                Console.WriteLine();
            }
        }
    }
}
