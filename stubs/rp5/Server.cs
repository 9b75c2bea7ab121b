// Stand-in for the rp5 server, which can't be reached here. The program reaches it as its HTTP proxy
// (http_proxy=http://127.0.0.1:PORT): it answers GET http://rp5.<country>/xml/<ID>/ru with the file <ID>.xml
// from its data folder, encoded windows-1251, and 404 for a station it doesn't hold.
// Usage: mono rp5.exe PORT DATA_FOLDER
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

public class Server
{
    public static void Main(string[] args)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        while (true)
        {
            using (TcpClient client = listener.AcceptTcpClient())
            {
                NetworkStream stream = client.GetStream();
                StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = reader.ReadLine().Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine())) {}
                string[] path = new Uri(request[1]).AbsolutePath.Split('/');
                string file = path.Length == 4 && path[1] == "xml" && path[3] == "ru" ? Path.Combine(args[1], path[2] + ".xml") : "";
                string status = "404 Not Found";
                byte[] body = new byte[0];
                if (File.Exists(file))
                {
                    status = "200 OK";
                    body = Encoding.GetEncoding(1251).GetBytes(File.ReadAllText(file, Encoding.UTF8));
                }
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/xml; charset=windows-1251\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
        }
    }
}
