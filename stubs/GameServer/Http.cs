// The servers' stand-in: the account and data servers over plain HTTP/1.1 (one request a connection).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using SimpleJson;

namespace GameServer
{
    public partial class GameServer
    {
        readonly Dictionary<string, Func<JsonObject, JsonObject>> httpRoutes = new Dictionary<string, Func<JsonObject, JsonObject>>();
        readonly List<TcpClient> httpClients = new List<TcpClient>();
        TcpListener httpListener;

        /// <summary>Registers an HTTP path ("/serverAddress"): the handler gets the query (and a form or JSON body)
        /// as a JsonObject of strings and returns the JSON reply.</summary>
        public void OnHttp(string path, Func<JsonObject, JsonObject> handler)
        {
            lock (httpRoutes) httpRoutes[path] = handler;
        }

        void StartHttp()
        {
            TcpListener listener;
            lock (httpClients)
            {
                if (httpListener != null) return;
                httpListener = listener = Listen(HttpPort);
                HttpPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            }
            new Thread(() => AcceptHttp(listener)) { IsBackground = true, Name = "GameServer http accept" }.Start();
        }

        void StopHttp()
        {
            TcpListener listener;
            TcpClient[] open;
            lock (httpClients)
            {
                listener = httpListener;
                httpListener = null;
                open = httpClients.ToArray();
                httpClients.Clear();
            }
            if (listener != null) listener.Stop();
            foreach (var client in open) client.Close();
        }

        void AcceptHttp(TcpListener listener)
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                lock (httpClients)
                {
                    if (httpListener != listener) { client.Close(); return; }
                    httpClients.Add(client);
                }
                new Thread(() => ServeHttp(client)) { IsBackground = true, Name = "GameServer http client" }.Start();
            }
        }

        void ServeHttp(TcpClient client)
        {
            try
            {
                client.ReceiveTimeout = 10000;
                client.SendTimeout = 10000;
                var stream = client.GetStream();
                string head = ReadHead(stream);
                if (head == null) return;
                string[] lines = head.Split("\r\n");
                string[] request = lines[0].Split(' ');
                if (request.Length < 2) return;
                int length = 0;
                string contentType = "";
                foreach (string header in lines)
                {
                    int colon = header.IndexOf(':');
                    if (colon <= 0) continue;
                    string name = header.Substring(0, colon).Trim().ToLowerInvariant(), value = header.Substring(colon + 1).Trim();
                    if (name == "content-length") int.TryParse(value, out length);
                    if (name == "content-type") contentType = value;
                }
                byte[] body = new byte[Math.Max(0, length)];
                stream.ReadExactly(body, 0, body.Length);

                string target = request[1], path = target, query = "";
                int mark = target.IndexOf('?');
                if (mark >= 0) { path = target.Substring(0, mark); query = target.Substring(mark + 1); }
                var args = new JsonObject();
                ParseForm(query, args);
                if (body.Length > 0)
                {
                    string text = Encoding.UTF8.GetString(body);
                    if (contentType.Contains("json") || text.TrimStart().StartsWith("{"))
                    {
                        var json = SimpleJson.SimpleJson.DeserializeObject(text) as JsonObject;
                        if (json != null) foreach (var pair in json) args[pair.Key] = pair.Value;
                    }
                    else ParseForm(text, args);
                }

                int status;
                string type;
                byte[] reply = Answer(Uri.UnescapeDataString(path), args, out status, out type);
                string responseHead = "HTTP/1.1 " + status + " " + (status == 200 ? "OK" : status == 404 ? "Not Found" : "Error") + "\r\n"
                    + "Content-Type: " + type + "\r\nContent-Length: " + reply.Length + "\r\nConnection: close\r\n\r\n";
                stream.Write(Encoding.ASCII.GetBytes(responseHead));
                stream.Write(reply);
                stream.Flush();
                client.Client.Shutdown(SocketShutdown.Send);
            }
            catch (Exception) { }
            finally
            {
                lock (httpClients) httpClients.Remove(client);
                client.Close();
            }
        }

        static string ReadHead(Stream stream)
        {
            var head = new StringBuilder();
            while (head.Length < 65536)
            {
                int b = stream.ReadByte();
                if (b < 0) return null;
                head.Append((char)b);
                if (head.Length >= 4 && head[head.Length - 1] == '\n' && head.ToString(head.Length - 4, 4) == "\r\n\r\n")
                    return head.ToString(0, head.Length - 4);
            }
            return null;
        }

        static void ParseForm(string text, JsonObject into)
        {
            foreach (string part in text.Split('&'))
            {
                if (part.Length == 0) continue;
                int eq = part.IndexOf('=');
                string key = eq < 0 ? part : part.Substring(0, eq), value = eq < 0 ? "" : part.Substring(eq + 1);
                into[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
        }

        byte[] Answer(string path, JsonObject args, out int status, out string type)
        {
            status = 200;
            type = "application/json; charset=utf-8";
            if (path.StartsWith("/data/", StringComparison.Ordinal))
            {
                byte[] data = DataFile(path.Substring("/data/".Length), ref type);
                if (data != null) return data;
            }
            else
            {
                Func<JsonObject, JsonObject> handler;
                lock (httpRoutes) httpRoutes.TryGetValue(path, out handler);
                if (handler != null)
                {
                    JsonObject reply;
                    try
                    {
                        lock (StateLock) reply = handler(args) ?? Ok();
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("GameServer: http " + path + " failed: " + e);
                        reply = Fail(path + ": " + e.Message);
                    }
                    return Encoding.UTF8.GetBytes(reply.ToString());
                }
            }
            status = 404;
            type = "application/json; charset=utf-8";
            return Encoding.UTF8.GetBytes(new JsonObject { ["code"] = 404, ["error"] = "not found: " + path }.ToString());
        }

        /// <summary>"<ver>/<platform>/verifyClient.json" or ".../achieve.zip", built from DataFolder/<ver>; null when unknown.</summary>
        byte[] DataFile(string rest, ref string type)
        {
            string[] parts = rest.Split('/');
            int version;
            if (parts.Length != 3 || !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out version)) return null;
            string folder = Path.Combine(DataFolder, version.ToString(CultureInfo.InvariantCulture));
            if (!Directory.Exists(folder)) return null;
            var files = new List<string>(Directory.GetFiles(folder, "*.unity3d", SearchOption.AllDirectories));
            files.Sort(StringComparer.Ordinal);
            if (parts[2] == "verifyClient.json")
            {
                var verify = new JsonObject();
                foreach (string file in files)
                    verify[Relative(folder, file)] = Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(file)));
                return Encoding.UTF8.GetBytes(verify.ToString());
            }
            if (parts[2] == "achieve.zip")
            {
                var memory = new MemoryStream();
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                    foreach (string file in files)
                        zip.CreateEntryFromFile(file, Relative(folder, file), CompressionLevel.Optimal);
                type = "application/zip";
                return memory.ToArray();
            }
            return null;
        }

        static string Relative(string folder, string file)
        {
            return Path.GetRelativePath(folder, file).Replace('\\', '/');
        }
    }
}
