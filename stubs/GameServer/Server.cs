// Stand-in for the game's server and time server: JSON commands over HTTP on 127.0.0.1, state in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Server
    {
        const string NewUser = "{Name:'',UserID:'',Locale:'',Session:0,FacebookID:'',GoogleID:'',Money:0.0,HighScore:0.0,Gem:0,Roll:0,Fame:0,Data:'',LoginType:0}";
        static readonly Dictionary<string, int[]> coupons = new Dictionary<string, int[]>
        {
            { "GIFT-2026", new[] { 10, 5 } }, { "ROLL-0001", new[] { 0, 10 } },
            { "GEMS-0001", new[] { 5, 0 } }, { "FRIENDS99", new[] { 3, 3 } },
        };

        HttpListener listener;
        readonly List<JObject> users = new List<JObject>();
        readonly HashSet<string> redeemed = new HashSet<string>();
        int lastID;

        public string Url { get; private set; }
        public string TimeUrl { get { return Url + "time"; } }

        public void Start()
        {
            for (int tries = 0; ; tries++)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                Url = "http://127.0.0.1:" + port + "/";
                listener = new HttpListener();
                listener.Prefixes.Add(Url);
                try { listener.Start(); break; }
                catch (HttpListenerException) { if (tries >= 5) throw; }
            }
            HttpListener l = listener;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext c = l.GetContext();
                        ThreadPool.QueueUserWorkItem(_ => Handle(c));
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            if (listener != null)
                listener.Close();
            listener = null;
        }

        void Handle(HttpListenerContext c)
        {
            int status = 200;
            string text;
            try
            {
                string command = c.Request.Url.AbsolutePath.Trim('/');
                if (command == "time")
                    text = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
                else
                {
                    string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    JObject q = body.Trim().Length == 0 ? new JObject() : JObject.Parse(body);
                    JObject a;
                    lock (users)
                        a = Answer(command, q);
                    if (a == null)
                        status = 404;
                    text = a == null ? "unknown command " + command : a.ToString(Formatting.None);
                }
            }
            catch (Exception e)
            {
                status = 400;
                text = e.Message;
            }
            try
            {
                byte[] bytes = Encoding.UTF8.GetBytes(text);
                c.Response.StatusCode = status;
                c.Response.ContentType = status == 200 && text.StartsWith("{") ? "application/json" : "text/plain";
                c.Response.ContentLength64 = bytes.Length;
                c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                c.Response.Close();
            }
            catch (Exception) { }
        }

        JObject Answer(string command, JObject q)
        {
            JObject u = q["User"] as JObject ?? new JObject();
            switch (command)
            {
                case "Version":
                    q["Version"] = "3";
                    return q;
                case "Login":
                    int type = Int(u, "LoginType");
                    JObject found = Find("UserID", S(u, "UserID"))
                        ?? (type == 2 ? Find("FacebookID", S(u, "FacebookID")) : type == 3 ? Find("GoogleID", S(u, "GoogleID")) : null);
                    if (found == null)
                    {
                        found = JObject.Parse(NewUser);
                        found.Merge(u);
                        found["UserID"] = "u" + ++lastID;
                        users.Add(found);
                    }
                    q["User"] = found.DeepClone();
                    return q;
                case "Update":
                    JObject stored = Store(u);
                    q["User"] = stored == null ? u : stored.DeepClone();
                    return q;
                case "UpdateScore":
                case "GetRanking":
                    JObject player = Find("UserID", S(u, "UserID"));
                    if (player != null)
                    {
                        player["HighScore"] = u["HighScore"] ?? player["HighScore"];
                        player["Money"] = u["Money"] ?? player["Money"];
                    }
                    return Ranking(q, S(u, "UserID"));
                case "CheckExist":
                    int login = Int(q, "LoginType");
                    q["IsNew"] = Find(login == 2 ? "FacebookID" : login == 3 ? "GoogleID" : "UserID", S(q, "UserID")) == null;
                    return q;
                case "CouponCheck":
                    int[] reward;
                    bool ok = coupons.TryGetValue(S(q, "Code"), out reward) && redeemed.Add(S(q, "ID") + "\n" + S(q, "Code"));
                    q["Result"] = ok;
                    q["Gem"] = ok ? reward[0] : 0;
                    q["Roll"] = ok ? reward[1] : 0;
                    return q;
                case "IAP":
                    GooglePurchaseTemplate p = AndroidInAppPurchaseManager.FindPurchase(S(q, "PurchaseToken"));
                    bool paid = p != null && p.SKU == S(q, "SubscriptionID");
                    q["Result"] = paid ? 1 : 0;
                    if (paid)
                    {
                        q["ConsumptionState"] = 0;
                        q["PurchaseTimeMillis"] = p.time;
                    }
                    return q;
            }
            return null;
        }

        JObject Store(JObject u)
        {
            string id = S(u, "UserID");
            if (id.Length == 0)
                return null;
            JObject stored = Find("UserID", id);
            if (stored == null)
            {
                stored = JObject.Parse(NewUser);
                users.Add(stored);
            }
            stored.Merge(u);
            return stored;
        }

        JObject Ranking(JObject q, string id)
        {
            List<JObject> all = users.OrderByDescending(x => (double)x["HighScore"]).ToList();
            List<JObject> list = all;
            int type = Int(q, "RankingType");
            if (type == 3)
            {
                JToken[] friends = (q["Friends"] as JArray ?? new JArray()).ToArray();
                list = all.Where(x => S(x, "UserID") == id || friends.Any(f => Same(f, x, "UserID") || Same(f, x, "FacebookID"))).ToList();
            }
            else if (type == 4)
            {
                int at = Math.Max(0, all.FindIndex(x => S(x, "UserID") == id)), from = Math.Max(0, at - 10);
                list = all.Skip(from).Take(at + 11 - from).ToList();
            }
            var ranking = new JArray();
            for (int i = 0; i < list.Count; i++)
                ranking.Add(new JObject
                {
                    ["UserID"] = list[i]["UserID"], ["Name"] = list[i]["Name"], ["Score"] = list[i]["HighScore"],
                    ["Rank"] = (type == 3 ? i : all.IndexOf(list[i])) + 1,
                });
            q["Ranking"] = ranking;
            q["UserIndex"] = list.FindIndex(x => S(x, "UserID") == id);
            return q;
        }

        JObject Find(string field, string value)
        {
            return value.Length == 0 ? null : users.FirstOrDefault(x => S(x, field) == value);
        }

        static bool Same(JToken a, JObject b, string field)
        {
            string v = S(a, field);
            return v.Length > 0 && v == S(b, field);
        }

        static string S(JToken o, string field)
        {
            return (string)o[field] ?? "";
        }

        static int Int(JToken o, string field)
        {
            return (int?)o[field] ?? 0;
        }
    }
}
