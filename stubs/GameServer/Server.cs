// Stand-in for the game's PHP server: answers /dm2016/php/mp_<Name>.php with WGD-encoded JSON,
// keeping accounts, money, seats, machine statistics and the jackpot in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace GameServer
{
    public class Server
    {
        public const int BotAccountType = 10000;
        public long StartMoney = 100000;
        public long Jackpot = 1000000;
        public float ShaftRatio = 95f;
        public int Port { get; private set; }

        class Avatar { public int Type, Costume; public string Name; }
        class Account
        {
            public string Id, Pw; public int Type, Channel; public long Point, Gift; public bool Online;
            public List<Avatar> Avatars = new List<Avatar>(); public Avatar Current;
        }
        class Module { public long Play, Gift; }
        class Seat { public string User; public int Bet; }
        class Stats { public int Bet; public long Spins, BetPoint, WinPoint; }

        readonly object gate = new object();
        readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        readonly Dictionary<(string, int), Module> modules = new Dictionary<(string, int), Module>();
        readonly Dictionary<(int, int), Seat> seats = new Dictionary<(int, int), Seat>();
        readonly Dictionary<(int, int, DateTime), Stats> stats = new Dictionary<(int, int, DateTime), Stats>();
        HttpListener listener;
        // Ping is answered before this list; those from index 10 on need a known p_szID.
        static readonly string[] Names = { "DM2016", "MemberJoin", "UserAutoLogin", "UserLogin", "MachineAllConnect", "MachineInfo",
            "JackpotInfo", "ShaftRatio", "ChannelInfo", "Ping", "UserLogout", "GameMoneyChange", "GiftMoneyChange", "ModulePlayMoneyChange",
            "ModuleGiftMoneyChange", "AvatarCreate", "AvatarSelect", "MachineIn", "MachineOut", "ChannelSelect" };

        /// <summary>Listens on http://127.0.0.1:port/; port 0 picks a free one (see Port).</summary>
        public void Start(int port)
        {
            for (int tries = 0; ; tries++)
            {
                Port = port != 0 ? port : FreePort();
                listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
                try { listener.Start(); break; }
                catch (HttpListenerException) { if (port != 0 || tries > 5) throw; }
            }
            Task.Run(Loop);
        }

        public void Stop()
        {
            listener?.Close();
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        async Task Loop()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); } catch { return; }
                _ = Task.Run(() => Serve(ctx));
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            var res = ctx.Response;
            try
            {
                Match m = Regex.Match(ctx.Request.Url.AbsolutePath, "^/dm2016/php/mp_(\\w+)\\.php$");
                string body = null;
                if (m.Success && m.Groups[1].Value == "Ping")
                    body = "pong";
                else if (m.Success)
                {
                    var f = ReadFields(ctx.Request);
                    string json;
                    lock (gate) json = Answer(m.Groups[1].Value, f);
                    if (json != null) body = WGD.MBEMD5(json);
                }
                if (body == null) res.StatusCode = 404;
                byte[] bytes = Encoding.UTF8.GetBytes(body ?? "404 Not Found");
                res.ContentType = "text/html; charset=utf-8";
                res.ContentLength64 = bytes.Length;
                res.OutputStream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try { res.StatusCode = 500; } catch { }
            }
            try { res.Close(); } catch { }
        }

        /// <summary>Query and form fields (urlencoded or multipart), each decoded with WGD.MBDMD5 when it can be.</summary>
        static Dictionary<string, string> ReadFields(HttpListenerRequest req)
        {
            var raw = new Dictionary<string, string>();
            string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            string form = req.Url.Query.TrimStart('?');
            string type = req.ContentType ?? "";
            int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (b < 0)
                form += "&" + body;
            else
                foreach (string part in body.Split("--" + type.Substring(b + 9).Split(';')[0].Trim('"', ' ')))
                {
                    int h = part.IndexOf("\r\n\r\n");
                    Match n = Regex.Match(h < 0 ? "" : part.Substring(0, h), "name=\"?([^\";\r\n]*)");
                    if (n.Success) raw[n.Groups[1].Value] = part.Substring(h + 4).TrimEnd('\r', '\n');
                }
            foreach (string pair in form.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) raw[WebUtility.UrlDecode(pair.Substring(0, eq))] = WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            var fields = new Dictionary<string, string>();
            foreach (var kv in raw)
            {
                string v = kv.Value;
                if (Regex.IsMatch(v, "^([0-9a-f]{32})+$")) try { v = WGD.MBDMD5(v); } catch (Exception) { }
                fields[kv.Key] = v;
            }
            return fields;
        }

        static string Clean(string s, string drop = "\"\\")
        {
            return new string((s ?? "").Where(c => drop.IndexOf(c) < 0).ToArray());
        }

        static string Json(List<string> kv)
        {
            var sb = new StringBuilder("{");
            for (int i = 0; i < kv.Count; i += 2)
                sb.Append(i == 0 ? "" : ",").Append('"').Append(kv[i]).Append("\":\"").Append(Clean(kv[i + 1])).Append('"');
            return sb.Append('}').ToString();
        }

        static string S(object o)
        {
            return Convert.ToString(o, CultureInfo.InvariantCulture);
        }

        Stats StatsOf(int channel, int machine, DateTime day)
        {
            if (!stats.TryGetValue((channel, machine, day), out Stats s))
                stats[(channel, machine, day)] = s = new Stats();
            return s;
        }

        Module ModuleOf(string id, int module)
        {
            if (!modules.TryGetValue((id, module), out Module m))
                modules[(id, module)] = m = new Module();
            return m;
        }

        static string StatsRow(Stats s)
        {
            s = s ?? new Stats();
            double ratio = s.BetPoint > 0 ? s.WinPoint * 100.0 / s.BetPoint : 0;
            return string.Join(",", S(s.Bet), S(s.Spins), S(s.BetPoint), S(s.WinPoint), "0", ratio.ToString("F1", CultureInfo.InvariantCulture));
        }

        /// <summary>Logout: module money goes back to the account, its seats are freed.</summary>
        void Release(Account a)
        {
            foreach (var key in modules.Keys.Where(k => k.Item1 == a.Id).ToList())
            {
                a.Point += modules[key].Play;
                a.Gift += modules[key].Gift;
                modules.Remove(key);
            }
            foreach (var key in seats.Where(s => s.Value.User == a.Id).Select(s => s.Key).ToList())
                seats.Remove(key);
            a.Online = false;
            a.Channel = 0;
        }

        string Answer(string name, Dictionary<string, string> f)
        {
            string Get(string k) => f.TryGetValue(k, out string v) ? v : "";
            long Num(string k) => long.TryParse(Get(k), NumberStyles.Integer, CultureInfo.InvariantCulture, out long v) ? v : 0;

            string id = Get("p_szID");
            accounts.TryGetValue(id, out Account a);
            bool bot = a != null ? a.Type == BotAccountType : Num("p_nAccountType") == BotAccountType;
            int channel = (int)Num("p_nChannelID"), machine = (int)Num("p_nMachineIndex"), module = (int)Num("p_nModuleIndex");
            long change = Num("p_nMoneyChange");
            int type = (int)Num("p_nType");
            DateTime today = DateTime.Today;
            int result = 0;
            var r = new List<string>();
            if (Array.IndexOf(Names, name) < 0)
                return null;
            if (Array.IndexOf(Names, name) >= 10 && a == null)
                result = 3;
            else switch (name)
            {
                case "DM2016":
                    string host = "127.0.0.1:" + Port;
                    return "{\"nResult\":\"0\",\"dm_info\":{\"adress1\":\"" + host + "\",\"adress2\":\"" + host + "\",\"adress3\":\"" + host + "\"}}";
                case "MemberJoin":
                    if (id == "") result = 2;
                    else if (a != null) result = 1;
                    else accounts[id] = new Account { Id = id, Pw = Get("p_szPW"), Type = (int)Num("p_AccountType"), Point = StartMoney };
                    break;
                case "UserAutoLogin":
                case "UserLogin":
                    if (a == null && name == "UserAutoLogin" && id != "")
                    {
                        a = accounts[id] = new Account { Id = id, Pw = Get("p_szPW"), Type = (int)Num("p_nAccountType"), Point = StartMoney };
                        result = 1;
                    }
                    if (a == null) result = 3;
                    else if (a.Pw != Get("p_szPW")) result = 4;
                    else
                    {
                        a.Online = true;
                        r.AddRange(new[] { "v_UserName", a.Current?.Name ?? "", "v_Point", S(a.Point), "v_Gift", S(a.Gift), "v_AddPoint", "0",
                            "v_AvatarType", S(a.Current?.Type ?? 0), "v_CostumeType", S(a.Current?.Costume ?? 0) });
                    }
                    break;
                case "UserLogout":
                    Release(a);
                    break;
                case "GameMoneyChange":
                    if (a.Point + change < 0) result = 1; else a.Point += change;
                    r.AddRange(new[] { "@Point", S(a.Point) });
                    break;
                case "GiftMoneyChange":
                    if (a.Gift + change < 0) result = 1; else a.Gift += change;
                    r.AddRange(new[] { "@Gift", S(a.Gift) });
                    break;
                case "ModulePlayMoneyChange":
                {
                    Module m = ModuleOf(id, module);
                    m.Play += change;
                    if (type == -2) { a.Point -= change; m.Play = 0; }
                    if (type == 0)
                    {
                        Stats s = StatsOf(channel, machine, today);
                        s.Spins++; s.BetPoint -= change; Jackpot -= change / 10;
                    }
                    r.AddRange(new[] { "p_nType", S(type), "@Point", S(a.Point), "@PlayPoint", S(m.Play) });
                    break;
                }
                case "ModuleGiftMoneyChange":
                {
                    Module m = ModuleOf(id, module);
                    if (type == -2) { a.Gift += m.Gift; m.Gift = 0; }
                    else m.Gift += change;
                    Stats s = StatsOf(channel, machine, today);
                    if (type == 0) { s.Spins++; s.BetPoint -= change; Jackpot -= change / 10; }
                    if (type == 1 || type == 2) s.WinPoint += change;
                    r.AddRange(new[] { "p_nModuleIndex", S(module), "@PlayGift", S(m.Gift), "@JackpotMoney", S(Jackpot), "v_JackpotChange", "0" });
                    break;
                }
                case "AvatarCreate":
                case "AvatarSelect":
                {
                    int avatarType = (int)Num("p_nAvatarType");
                    Avatar av = a.Avatars.FirstOrDefault(x => x.Type == avatarType);
                    if (av == null) a.Avatars.Add(av = new Avatar { Type = avatarType });
                    av.Costume = (int)Num("p_nCostumeType");
                    av.Name = Clean(Get("p_szUserName"), "\"\\,;");
                    a.Current = av;
                    if (name == "AvatarCreate")
                        r.AddRange(new[] { "ResultArray", string.Join(";", a.Avatars.Select(x => x.Type + "," + x.Costume + "," + x.Name)) });
                    break;
                }
                case "MachineIn":
                    seats.TryGetValue((channel, machine), out Seat seat);
                    if (machine < 0 || (seat != null && seat.User != id)) result = 1;
                    else if (seat == null && seats.Count(s => s.Key.Item1 == channel && s.Value.User == id) >= 3) result = 2;
                    else
                    {
                        int bet = (int)Num("p_nBetMoney");
                        seats[(channel, machine)] = new Seat { User = id, Bet = bet };
                        StatsOf(channel, machine, today).Bet = bet;
                        r.AddRange(new[] { "p_nMachineIndex", S(machine), "p_nBetMoney", S(bet) });
                    }
                    break;
                case "MachineOut":
                    if (seats.TryGetValue((channel, machine), out Seat own) && own.User == id) seats.Remove((channel, machine));
                    r.AddRange(new[] { "p_nMachineIndex", S(machine) });
                    break;
                case "MachineAllConnect":
                    r.AddRange(new[] { "ResultArray", string.Join(";", seats.Keys.Where(k => k.Item1 == channel).Select(k => k.Item2 + 1).OrderBy(x => x)) });
                    break;
                case "MachineInfo":
                {
                    seats.TryGetValue((channel, machine), out Seat s);
                    stats.TryGetValue((channel, machine, today), out Stats st);
                    stats.TryGetValue((channel, machine, today.AddDays(-1)), out Stats old);
                    r.AddRange(new[] { "ResultArray", string.Join(",", S(machine + 1), Clean(s?.User, "\"\\,;"), StatsRow(st), StatsRow(old)) });
                    break;
                }
                case "JackpotInfo":
                    r.AddRange(new[] { "@JackpotMoney", S(Jackpot) });
                    break;
                case "ShaftRatio":
                    r.AddRange(new[] { "@ShaftRatio", S(ShaftRatio) });
                    break;
                case "ChannelSelect":
                    if (channel < 1 || channel > 3) result = 1; else a.Channel = channel;
                    break;
                case "ChannelInfo":
                    for (int c = 1; c <= 3; c++)
                        r.AddRange(new[] { "@nChannel" + c, S(accounts.Values.Count(x => x.Online && x.Channel == c)) });
                    break;
            }
            if (bot)
                r.AddRange(new[] { "@nID", long.TryParse(Regex.Match(id, "\\d*$").Value, out long n) ? S(n) : "" });
            r.InsertRange(0, new[] { "nResult", S(bot ? 10000 + result : result) });
            return Json(r);
        }
    }
}
