// Stand-in for the cloud web API that RENVENO uploads to: the maker's server, which can't be had here.
// It serves only what Service1 calls. LoginS hands a token to the user and password it was started
// with; genericCommand, with that token, runs command 100 (file copy): the base64 data URI of
// command3 is written at the path command2 under the storage folder.
// Start: mono CloudWebApiStub.exe <port> <user> <password> <storage folder>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CloudWebApiStub
{
    static class Program
    {
        static void Main(string[] args)
        {
            string user = args[1], password = args[2], storage = args[3];
            HashSet<string> tokens = new HashSet<string>();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + args[0] + "/webaccessapi/api/PreparationApi/");
            listener.Start();
            Console.WriteLine("Cloud web API stand-in listening on port " + args[0]);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string body;
                using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                {
                    body = reader.ReadToEnd();
                }
                JObject command = JObject.Parse(body);
                string answer = null;

                if (context.Request.Url.AbsolutePath.EndsWith("/LoginS"))
                {
                    if ((string)command["command1"] == user && (string)command["command2"] == password)
                    {
                        string token = Guid.NewGuid().ToString("N");
                        tokens.Add(token);
                        answer = JsonConvert.SerializeObject(new { Token = token });
                    }
                }
                else if (context.Request.Url.AbsolutePath.EndsWith("/genericCommand")
                    && tokens.Contains((context.Request.Headers["Authorization"] ?? "").Replace("Bearer ", ""))
                    && (int)command["com"] == 100)
                {
                    string dest = Path.Combine(storage, ((string)command["command2"]).TrimStart('\\').Replace('\\', Path.DirectorySeparatorChar));
                    string data = (string)command["command3"];
                    Directory.CreateDirectory(Path.GetDirectoryName(dest));
                    File.WriteAllBytes(dest, Convert.FromBase64String(data.Substring(data.IndexOf(',') + 1)));
                    Console.WriteLine("Stored " + dest);
                    command["command1"] = "stored " + command["command2"];
                    // The caller strips the surrounding quotes and reads the rest as JSON.
                    answer = "\"" + command.ToString(Formatting.None) + "\"";
                }

                // Anything else, a wrong login or a token not handed out, is refused.
                context.Response.StatusCode = answer != null ? 200 : 401;
                byte[] buffer = Encoding.UTF8.GetBytes(answer ?? "Unauthorized");
                context.Response.ContentType = "application/json";
                context.Response.ContentLength64 = buffer.Length;
                context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                context.Response.OutputStream.Close();
            }
        }
    }
}
