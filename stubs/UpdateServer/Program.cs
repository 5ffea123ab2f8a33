// Stand-in for the update server: serves the agent's version file (/update/ver-43-cc.txt) and its installer over
// HTTPS. The version file is computed from the installer it is given (its name, SHA-256 hash and the version).
// Start: UpdateServer.exe <port> <certificate.pfx> <installer file> <new version>
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace UpdateServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var certificate = new X509Certificate2(args[1], "");
            var installer = File.ReadAllBytes(args[2]);
            var installerName = Path.GetFileName(args[2]);
            string hash;
            using (var sha256 = SHA256.Create())
            {
                hash = BitConverter.ToString(sha256.ComputeHash(installer)).Replace("-", "").ToLowerInvariant();
            }

            var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine($"Update server listening on 127.0.0.1:{args[0]}");
            while (true)
            {
                var client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client, certificate, installerName, installer, hash, args[3]));
            }
        }

        private static void Serve(TcpClient client, X509Certificate certificate, string installerName, byte[] installer, string hash, string version)
        {
            try
            {
                using (client)
                using (var ssl = new SslStream(client.GetStream()))
                {
                    ssl.AuthenticateAsServer(certificate);
                    var reader = new StreamReader(ssl, Encoding.ASCII);
                    var path = reader.ReadLine()?.Split(' ')[1] ?? "";
                    string host = null;
                    for (var line = reader.ReadLine(); !string.IsNullOrEmpty(line); line = reader.ReadLine())
                    {
                        if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase)) host = line.Substring(5).Trim();
                    }
                    path = path.Split('?')[0];
                    Console.WriteLine($"GET {path}");

                    byte[] body = null;
                    if (path == "/update/ver-43-cc.txt")
                    {
                        body = Encoding.UTF8.GetBytes($"NewVer={version}\nAutoVer={version}\nDownload=https://{host}/update/{installerName}\nHashSha256={hash}\nAutoUpdate=1\n");
                    }
                    else if (path == "/update/" + installerName)
                    {
                        body = installer;
                    }
                    var status = body == null ? "404 Not Found" : "200 OK";
                    body = body ?? new byte[0];
                    var head = Encoding.ASCII.GetBytes($"HTTP/1.1 {status}\r\nContent-Length: {body.Length}\r\nConnection: close\r\n\r\n");
                    ssl.Write(head, 0, head.Length);
                    ssl.Write(body, 0, body.Length);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine($"Request failed: {e.Message}");
            }
        }
    }
}
