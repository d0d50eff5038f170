// Stand-in for the game's HTTP server (not the real server): a loopback HttpListener that
// answers the game's commands (form-encoded POST in, JSON out) and records every request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Web;

namespace GameServer
{
    public class ReceivedRequest
    {
        public string command;
        public Dictionary<string, string> parameters;
        public int status;
    }

    public class LocalGameServer : IDisposable
    {
        public string url;
        public List<ReceivedRequest> requests = new List<ReceivedRequest>();
        readonly HttpListener _listener = new HttpListener();
        readonly Thread _thread;
        readonly Dictionary<(string, string), string> _saved = new Dictionary<(string, string), string>();
        readonly List<string> _paid = new List<string>();
        readonly Random _random = new Random();

        public LocalGameServer(int port = 0)
        {
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            url = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(url + "/");
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public void MarkInappPaid(string inApp)
        {
            lock (_paid) _paid.Add(inApp);
        }

        public void Dispose()
        {
            _listener.Close();
            _thread.Join(2000);
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); }
                catch (Exception) { return; } // listener closed
                try { Handle(ctx); }
                catch (Exception) { ctx.Response.Abort(); } // client went away
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            string body;
            using (var reader = new StreamReader(ctx.Request.InputStream)) body = reader.ReadToEnd();
            var form = HttpUtility.ParseQueryString(body);
            var p = new Dictionary<string, string>();
            foreach (string key in form.AllKeys) if (key != null) p[key] = form[key];
            string command = ctx.Request.Url.AbsolutePath;
            int status = 200;
            object answer;
            try
            {
                answer = Answer(command, p);
            }
            catch (Refusal r)
            {
                status = r.status;
                answer = new Dictionary<string, object> { { "error", r.Message } };
            }
            lock (requests) requests.Add(new ReceivedRequest { command = command, parameters = p, status = status });
            byte[] bytes = JsonSerializer.SerializeToUtf8Bytes(answer);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        object Answer(string command, Dictionary<string, string> p)
        {
            var empty = new Dictionary<string, object>();
            string session = Need(p, "session", 401);
            switch (command)
            {
                case "/User/LoadData":
                    string saved;
                    p.TryGetValue("data_name", out string name);
                    lock (_saved) _saved.TryGetValue((session, name ?? ""), out saved);
                    return new Dictionary<string, object> { { "body", saved } };
                case "/User/SaveData":
                    string dataName = Need(p, "data_name", 400), data = Need(p, "body", 400);
                    lock (_saved) _saved[(session, dataName)] = data;
                    return empty;
                case "/User/ClaimVideoPrize":
                case "/User/DroneClaim":
                    return empty;
                case "/User/DroneKill":
                    return new Dictionary<string, object> { { "prizeGems", _random.Next(1, 11) } };
                case "/User/ConsumeBoost":
                    Need(p, "boostId", 400);
                    return empty;
                case "/Research/LevelUpPremium":
                    Need(p, "templateId", 400);
                    return empty;
                case "/User/UpdateToken":
                    Need(p, "token", 400);
                    return empty;
                case "/User/ClaimInapp":
                    string inApp = Need(p, "inApp", 400);
                    lock (_paid) if (!_paid.Remove(inApp)) throw new Refusal(402, "in-app " + inApp + " is not paid");
                    var prize = new Dictionary<string, object> { { "id", inApp }, { "amount", 1 } };
                    return new Dictionary<string, object> { { "prizes", new[] { prize } } };
                default:
                    throw new Refusal(404, "unknown command " + command);
            }
        }

        static string Need(Dictionary<string, string> p, string name, int status)
        {
            if (!p.TryGetValue(name, out string value) || value == "") throw new Refusal(status, "missing " + name);
            return value;
        }

        class Refusal : Exception
        {
            public int status;
            public Refusal(int status, string message) : base(message) { this.status = status; }
        }
    }
}
