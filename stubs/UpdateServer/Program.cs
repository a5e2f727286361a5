// 桩：更新服务器 http://dl.updates.example/ 的替身（真服务器无法取得）。
// 在 127.0.0.1 上按 URL 路径送出命令行所给目录中的文件（releases/Update/Client.exe 即 <目录>/releases/Update/Client.exe），
// 应答 Mono 在 http_proxy 指向它时发出的代理式请求（GET http://主机/路径）。
// 用法：mono UpdateServer.exe <目录> [端口，默认 8088]
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace UpdateServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            string root = Path.GetFullPath(args[0]);
            TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : 8088);
            listener.Start();
            Console.WriteLine("UpdateServer: " + root + " on http://" + listener.LocalEndpoint + "/");
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    Serve(client.GetStream(), root);
                }
            }
        }

        static void Serve(NetworkStream stream, string root)
        {
            StreamReader reader = new StreamReader(stream, Encoding.ASCII);
            string[] request = (reader.ReadLine() ?? "").Split(' ');
            while (!string.IsNullOrEmpty(reader.ReadLine()))
            {
            }
            if (request.Length < 2)
            {
                return;
            }
            // 代理式请求带完整 URL，普通请求只带路径
            string path = Uri.UnescapeDataString(request[1].StartsWith("/") ? request[1] : new Uri(request[1]).AbsolutePath);
            string file = Path.Combine(root, path.TrimStart('/').Replace('/', Path.DirectorySeparatorChar));
            byte[] body = File.Exists(file) ? File.ReadAllBytes(file) : null;
            Console.WriteLine(request[0] + " " + request[1] + (body != null ? " -> " + file : " -> 404"));
            string head = body != null
                ? "HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nContent-Length: " + body.Length
                : "HTTP/1.1 404 Not Found\r\nContent-Length: 0";
            byte[] headBytes = Encoding.ASCII.GetBytes(head + "\r\nConnection: close\r\n\r\n");
            stream.Write(headBytes, 0, headBytes.Length);
            if (body != null)
            {
                stream.Write(body, 0, body.Length);
            }
        }
    }
}
