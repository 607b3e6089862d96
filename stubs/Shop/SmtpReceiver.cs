// Stands in for the mail server: a small SMTP server on 127.0.0.1 (no TLS, no login) that records
// each mail it is given: envelope sender, envelope recipients, subject and body (HTML, else text).
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Shop
{
    /// <summary>
    /// Accepts SMTP sessions on the loopback address, serving each connection in its own task, and
    /// hands each completed message to the record callback rather than delivering it anywhere.
    /// Unlike a real mail server, it takes MAIL without a prior EHLO or HELO, which RFC 5321 asks
    /// clients to send first.
    /// </summary>
    public class SmtpReceiver
    {
        readonly TcpListener listener;
        readonly Action<JObject> record;

        public SmtpReceiver(int port, Action<JObject> record)
        {
            this.record = record;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            _ = AcceptAsync();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        async Task AcceptAsync()
        {
            while (true)
            {
                var client = await listener.AcceptTcpClientAsync();
                _ = ServeAsync(client);
            }
        }

        static string Address(string line) => line.Substring(line.IndexOf(':') + 1).Trim().Split(' ')[0].Trim('<', '>');

        async Task ServeAsync(TcpClient client)
        {
            using (client)
            {
                try
                {
                    var stream = client.GetStream();
                    var reader = new StreamReader(stream, Encoding.Latin1);
                    var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
                    string from = null;
                    var to = new List<string>();
                    await writer.WriteLineAsync("220 127.0.0.1 SMTP ready");
                    string line;
                    while ((line = await reader.ReadLineAsync()) != null)
                    {
                        var verb = line.Split(' ')[0].ToUpperInvariant();
                        if (verb == "EHLO" || verb == "HELO" || verb == "NOOP")
                            await writer.WriteLineAsync("250 127.0.0.1");
                        else if (line.StartsWith("MAIL FROM:", StringComparison.OrdinalIgnoreCase))
                        {
                            from = Address(line);
                            to.Clear();
                            await writer.WriteLineAsync("250 OK");
                        }
                        else if (line.StartsWith("RCPT TO:", StringComparison.OrdinalIgnoreCase))
                        {
                            // Every recipient gets 250 here, where a real server can refuse an
                            // address it does not serve.
                            to.Add(Address(line));
                            await writer.WriteLineAsync("250 OK");
                        }
                        else if (verb == "DATA" && from != null && to.Count > 0)
                        {
                            await writer.WriteLineAsync("354 End data with <CR><LF>.<CR><LF>");
                            var message = new StringBuilder();
                            while ((line = await reader.ReadLineAsync()) != null && line != ".")
                            {
                                message.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                            }
                            var mime = MimeKit.MimeMessage.Load(new MemoryStream(Encoding.Latin1.GetBytes(message.ToString())));
                            record(new JObject { ["from"] = from, ["to"] = new JArray(to), ["subject"] = mime.Subject, ["body"] = mime.HtmlBody ?? mime.TextBody });
                            from = null;
                            to.Clear();
                            await writer.WriteLineAsync("250 OK queued");
                        }
                        else if (verb == "DATA")
                            await writer.WriteLineAsync("503 Bad sequence of commands");
                        else if (verb == "RSET")
                        {
                            from = null;
                            to.Clear();
                            await writer.WriteLineAsync("250 OK");
                        }
                        else if (verb == "QUIT")
                        {
                            await writer.WriteLineAsync("221 Bye");
                            break;
                        }
                        else
                            await writer.WriteLineAsync("502 Command not implemented");
                    }
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
