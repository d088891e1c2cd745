// Stand-in for the game's remote hosts (analytics.example, promo.example, parse.example): an HTTP proxy target on 127.0.0.1.
// GET http://<host>/<path> serves DIR/<host>/<path>, 404 if there is none; POST appends the body as one line to the log file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public static class Program
{
    static string _root = "root";
    static string _log = "posts.log";
    static readonly object _logLock = new object();

    public static void Main(string[] args)
    {
        int port = 0;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--root": _root = args[i + 1]; break;
                case "--log": _log = args[i + 1]; break;
            }
        }

        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("listening on " + ((IPEndPoint)listener.LocalEndpoint).Port);

        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            Task.Run(() => Handle(client));
        }
    }

    static void Handle(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            string[] request = ReadLine(stream).Split(' ');
            Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (string line = ReadLine(stream); line.Length > 0; line = ReadLine(stream))
            {
                int colon = line.IndexOf(':');
                headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }

            if (request[0] == "POST")
            {
                if (headers.ContainsKey("Expect"))
                {
                    stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n"));
                }
                byte[] body = new byte[headers.ContainsKey("Content-Length") ? int.Parse(headers["Content-Length"]) : 0];
                for (int read = 0; read < body.Length; )
                {
                    read += stream.Read(body, read, body.Length - read);
                }
                lock (_logLock)
                {
                    File.AppendAllText(_log, Encoding.UTF8.GetString(body).Replace("\r", "").Replace("\n", " ") + "\n");
                }
                Write(stream, "200 OK", new byte[0]);
                return;
            }

            Uri uri = request[1].StartsWith("/") ? new Uri("http://" + headers["Host"] + request[1]) : new Uri(request[1]);
            string file = Path.Combine(_root, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/'));
            if (request[0] == "GET" && File.Exists(file))
            {
                Write(stream, "200 OK", File.ReadAllBytes(file));
            }
            else
            {
                Write(stream, "404 Not Found", new byte[0]);
            }
        }
    }

    static string ReadLine(Stream stream)
    {
        StringBuilder line = new StringBuilder();
        for (int c = stream.ReadByte(); c != '\n' && c != -1; c = stream.ReadByte())
        {
            if (c != '\r')
            {
                line.Append((char)c);
            }
        }
        return line.ToString();
    }

    static void Write(Stream stream, string status, byte[] body)
    {
        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n"));
        stream.Write(body);
    }
}
