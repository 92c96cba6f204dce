// Stand-in for the tester feedback server that the tester tool (Debugger) talks to: a small HTTP server on 127.0.0.1
// keeping its testers, categories, reports, votes, sessions and screenshots in memory. An unknown device is refused.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace DebugServer
{
    public class TesterServer : IDisposable
    {
        public const int DefaultPort = 47213;

        public class Tester { public int id; public string deviceId, name; public int sessions; }
        public class Report
        {
            public int id, category, parent;
            public string name, text, author, date, status = "new", version, data;
            public bool important;
            public List<string> votes = new List<string>();
            public List<string> screenshots = new List<string>();
        }

        readonly HttpListener listener = new HttpListener();
        public readonly List<Tester> Testers = new List<Tester>();
        public readonly List<(int id, string name)> Categories = new List<(int, string)>();
        public readonly List<Report> Reports = new List<Report>();
        public readonly List<(string name, byte[] png)> Screenshots = new List<(string, byte[])>();
        public readonly List<(int tester, string description, string data)> GameRecords = new List<(int, string, string)>();
        public int Port { get; }
        public string Address { get { return "http://127.0.0.1:" + Port; } }

        public TesterServer(int port = DefaultPort)
        {
            Port = port;
            listener.Prefixes.Add(Address + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true, Name = "tester server" }.Start();
        }

        public static TesterServer StartOnFreePort()
        {
            var probe = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return new TesterServer(port);
        }

        public Tester AddTester(string deviceId, string name)
        {
            lock (this)
            {
                var t = new Tester { id = Testers.Count + 1, deviceId = deviceId, name = name };
                Testers.Add(t);
                return t;
            }
        }
        public int AddCategory(string name) { lock (this) { Categories.Add((Categories.Count + 1, name)); return Categories.Count; } }

        public void Dispose() { try { listener.Close(); } catch (ObjectDisposedException) { } }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch (Exception) { return; }
                int code = 200;
                byte[] body;
                string type = "text/plain";
                try
                {
                    lock (this) body = Handle(context.Request, ref code, ref type);
                }
                catch (Exception e) { code = 500; body = Encoding.UTF8.GetBytes(e.Message); }
                context.Response.StatusCode = code;
                context.Response.ContentType = type;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        byte[] Handle(HttpListenerRequest request, ref int code, ref string type)
        {
            var path = request.Url.AbsolutePath.TrimEnd('/');
            var q = request.QueryString;
            var form = request.HttpMethod == "POST" ? ReadForm(request) : new Dictionary<string, (string text, byte[] data)>();
            string F(string key) { return form.TryGetValue(key, out var v) ? v.text : ""; }
            int I(string s) { return int.TryParse(s, out var n) ? n : 0; }
            string answer;
            if (path == "/debug/login")
            {
                var t = Testers.FirstOrDefault(x => x.deviceId == q["deviceId"]);
                type = "application/json";
                answer = JsonConvert.SerializeObject(t == null
                    ? (object)new { tester = (object)null, allowed = false, error = "Device " + q["deviceId"] + " is not registered" }
                    : new { tester = new { t.id, allowed = true, internal_description = t.name }, allowed = true, error = "" });
            }
            else if (path == "/debug/session")
            {
                var t = Testers.FirstOrDefault(x => x.id == I(q["testerId"]) && x.deviceId == q["deviceId"]);
                if (t == null) { code = 403; answer = "Unknown tester"; }
                else answer = "Session " + ++t.sessions;
            }
            else if (path == "/debug/report")
            {
                var t = Testers.FirstOrDefault(x => x.id == I(q["testerId"]));
                if (t == null) { code = 403; answer = "Unknown tester"; }
                else { GameRecords.Add((t.id, F("description"), F("data"))); answer = "Record " + GameRecords.Count + " saved"; }
            }
            else if (path == "/debug/report2")
            {
                int parent = I(F("report_id"));
                if (parent != 0 && Reports.All(r => r.id != parent)) { code = 404; answer = "No report " + parent; }
                else
                {
                    var r = new Report
                    {
                        id = Reports.Count + 1, parent = parent, name = WebUtility.HtmlEncode(F("name")), text = WebUtility.HtmlEncode(F("text")),
                        author = F("author"), category = I(F("category")), version = F("version"), data = F("data"), date = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm"),
                        screenshots = F("screenshots").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => Address + "/debug/screenshot/" + s).ToList()
                    };
                    Reports.Add(r);
                    answer = (parent == 0 ? "Report " : "Comment ") + r.id + " saved";
                }
            }
            else if (path == "/debug/vote")
            {
                var r = Reports.FirstOrDefault(x => x.id == I(F("report_id")));
                if (r == null) { code = 404; answer = "No report"; }
                else
                {
                    r.votes.Remove(F("author"));
                    if (F("status") != "0") r.votes.Add(F("author"));
                    answer = "Votes " + r.votes.Count;
                }
            }
            else if (path == "/debug/categories")
            {
                type = "application/json";
                answer = JsonConvert.SerializeObject(new { categories = Categories.Select(c => new { c.id, c.name }) });
            }
            else if (path == "/debug/reports")
            {
                int sub = I(q["subreports"]), category = I(q["category"]);
                type = "application/json";
                answer = JsonConvert.SerializeObject(new { reports = Reports.Where(r => sub == 0 ? r.parent == 0 && r.category == category : r.parent == sub) });
            }
            else if (path == "/debug/screenshot" && form.TryGetValue("screenshot", out var file) && file.data != null)
            {
                Screenshots.Add((F("name"), file.data));
                answer = Screenshots.Count.ToString();
            }
            else if (path.StartsWith("/debug/screenshot/") && I(path.Substring(18)) is int n && n >= 1 && n <= Screenshots.Count)
            {
                type = "image/png";
                return Screenshots[n - 1].png;
            }
            else { code = 404; answer = "Not found"; }
            return Encoding.UTF8.GetBytes(answer);
        }

        // The form of a POST: url-encoded, or multipart with files.
        static Dictionary<string, (string text, byte[] data)> ReadForm(HttpListenerRequest request)
        {
            var result = new Dictionary<string, (string, byte[])>();
            var raw = new MemoryStream();
            request.InputStream.CopyTo(raw);
            var body = raw.ToArray();
            var contentType = request.ContentType ?? "";
            int b = contentType.IndexOf("boundary=", StringComparison.Ordinal);
            if (b < 0)
            {
                foreach (var pair in Encoding.UTF8.GetString(body).Split('&'))
                {
                    var kv = pair.Split(new[] { '=' }, 2);
                    if (kv[0].Length > 0) result[WebUtility.UrlDecode(kv[0])] = (kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : "", null);
                }
                return result;
            }
            var marker = Encoding.ASCII.GetBytes("--" + contentType.Substring(b + 9).Trim('"'));
            var text = Encoding.Latin1.GetString(body);
            var sep = Encoding.Latin1.GetString(marker);
            foreach (var part in text.Split(new[] { sep }, StringSplitOptions.None))
            {
                int headEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headEnd < 0) continue;
                var head = part.Substring(0, headEnd);
                int nameAt = head.IndexOf("name=", StringComparison.Ordinal);
                if (nameAt < 0) continue;
                var name = head.Substring(nameAt + 5).Split(';', '\r')[0].Trim().Trim('"');
                var content = Encoding.Latin1.GetBytes(part.Substring(headEnd + 4, part.Length - headEnd - 6));
                result[name] = (Encoding.UTF8.GetString(content), head.Contains("filename=") ? content : null);
            }
            return result;
        }

        // Runs the server from a console: --port N, --tester DEVICE_ID (repeatable), --category NAME (repeatable).
        public static int Run(string[] args)
        {
            int port = DefaultPort;
            var testers = new List<string>();
            var categories = new List<string>();
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--tester") testers.Add(args[++i]);
                else if (args[i] == "--category") categories.Add(args[++i]);
            }
            using (var server = new TesterServer(port))
            {
                foreach (var t in testers) server.AddTester(t, "tester " + t);
                foreach (var c in categories) server.AddCategory(c);
                Console.WriteLine("tester server at " + server.Address + " (" + testers.Count + " testers); type quit or press Ctrl+C to end");
                var done = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; done.Set(); };
                new Thread(() => { string line; while ((line = Console.ReadLine()) != null) if (line.Trim() == "quit") done.Set(); }) { IsBackground = true }.Start();
                done.Wait();
            }
            return 0;
        }
    }
}
