// PhpServer: a local stand-in for the game's php web service (NOT the real service).
// It answers the .php requests the game's scripts post (phpLogin.cs, GameManager.cs) with the
// plain-text words and "~"-separated fields those scripts parse. Every reply is computed from the
// request and the stored accounts, which are kept in a JSON data file.
// Usage: PhpServer PORT [DATAFILE] [REGION]   (DATAFILE default accounts.json, REGION default eu)

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace PhpServer
{
    public class Account
    {
        public string Login { get; set; } = "";
        public string Salt { get; set; } = "";
        public string PasswordHash { get; set; } = "";
        public string Nickname { get; set; } = "";
        public int Xp { get; set; }
        public int Status { get; set; }
        public string CountryCode { get; set; } = "";
    }

    public static class Program
    {
        const string AppId = "local-app";
        static List<Account> accounts = new List<Account>();
        static string dataFile;
        static string region;
        static readonly Random random = new Random();

        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: PhpServer PORT [DATAFILE] [REGION]");
                return 2;
            }
            dataFile = args.Length > 1 ? args[1] : "accounts.json";
            region = args.Length > 2 ? args[2] : "eu";
            if (File.Exists(dataFile))
                accounts = JsonSerializer.Deserialize<List<Account>>(File.ReadAllText(dataFile)) ?? new List<Account>();

            string prefix = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("PhpServer listening on " + prefix);
            Console.Out.Flush();

            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                int status = 200;
                string reply;
                string name = ctx.Request.Url.AbsolutePath.TrimEnd('/');
                name = name.Substring(name.LastIndexOf('/') + 1);
                try
                {
                    Dictionary<string, string> form = ReadForm(ctx.Request);
                    reply = Handle(name, form, ctx.Request.RemoteEndPoint.Address);
                    if (reply == null) { status = 404; reply = "not found"; }
                }
                catch (Exception e)
                {
                    status = 500;
                    reply = "error";
                    Console.WriteLine("error: " + e.Message);
                }
                Console.WriteLine(ctx.Request.HttpMethod + " " + name + " -> " + status + " " + reply);
                Console.Out.Flush();
                byte[] body = Encoding.UTF8.GetBytes(reply);
                ctx.Response.StatusCode = status;
                ctx.Response.ContentType = "text/plain; charset=utf-8";
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        // Fields from the query string and a urlencoded body (body wins on duplicates).
        static Dictionary<string, string> ReadForm(HttpListenerRequest req)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            ParsePairs(req.Url.Query.TrimStart('?'), form);
            if (req.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(req.InputStream, req.ContentEncoding ?? Encoding.UTF8))
                    ParsePairs(reader.ReadToEnd(), form);
            }
            return form;
        }

        static void ParsePairs(string text, Dictionary<string, string> form)
        {
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
                form[key] = value;
            }
        }

        static string Field(Dictionary<string, string> form, string key)
        {
            return form.TryGetValue(key, out string v) ? v : "";
        }

        static string Handle(string name, Dictionary<string, string> form, IPAddress remote)
        {
            switch (name)
            {
                case "getPhotonAppIDregion.php":
                    return AppId + "~" + region;
                case "playerLogin.php":
                    return PlayerLogin(form, remote);
                case "playerUpdate.php":
                {
                    Account acc = Find(Field(form, "login"));
                    if (acc == null) return "noAccount";
                    if (!int.TryParse(Field(form, "xp"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int xp))
                        return "badData";
                    acc.Xp = xp;
                    Save();
                    return "success";
                }
                case "getRank.php":
                {
                    Account acc = Find(Field(form, "loginName"));
                    if (acc == null) return "0";
                    int place = 1;
                    foreach (Account other in accounts)
                        if (other.Xp > acc.Xp) place++;
                    return place.ToString(CultureInfo.InvariantCulture);
                }
                case "playerSetCountryCode.php":
                {
                    Account acc = Find(Field(form, "login"));
                    if (acc == null) return "noAccount";
                    acc.CountryCode = Field(form, "countryCode");
                    Save();
                    return "success";
                }
                default:
                    return null;
            }
        }

        static string PlayerLogin(Dictionary<string, string> form, IPAddress remote)
        {
            string login = Field(form, "formLogin");
            string password = Field(form, "formPassword");
            // The "hash" field is deliberately ignored.

            if (login == "Guest" && Field(form, "requestNickname") == "1")
            {
                if (remote.IsIPv4MappedToIPv6) remote = remote.MapToIPv4();
                string id = "ip_" + remote.ToString().Replace('.', '_').Replace(':', '_');
                Account guest = Find(id);
                if (guest != null)
                    return guest.Login + "~" + guest.Xp.ToString(CultureInfo.InvariantCulture) + "~" + guest.Nickname;
                string nick;
                do { nick = "Guest " + random.Next(1000, 10000).ToString(CultureInfo.InvariantCulture); }
                while (NicknameUsed(nick));
                // The client later uses the id as both login and password, so store it that way.
                accounts.Add(NewAccount(id, id, nick));
                Save();
                return "createdIPAccount";
            }

            if (login.Length == 0 || password.Length == 0) return "missingLoginOrPass";

            if (Field(form, "guiMode") == "newAccount")
            {
                if (Find(login) != null) return "accountAlreadyExists";
                string nickname = Field(form, "formNickname").Trim();
                if (nickname.Length > 0 && NicknameUsed(nickname)) return "nicknameTaken";
                accounts.Add(NewAccount(login, password, nickname));
                Save();
                return "createdAccount";
            }

            Account acc = Find(login);
            if (acc == null) return "noAccount";
            if (HashPassword(acc.Salt, password) != acc.PasswordHash) return "wrongPassword";
            return acc.Nickname + "~" + acc.Xp.ToString(CultureInfo.InvariantCulture) + "~" + acc.Status.ToString(CultureInfo.InvariantCulture);
        }

        static Account NewAccount(string login, string password, string nickname)
        {
            string salt = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            return new Account
            {
                Login = login, Salt = salt, PasswordHash = HashPassword(salt, password),
                Nickname = nickname, Xp = 0, Status = 0
            };
        }

        static string HashPassword(string salt, string password)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(salt + ":" + password)));
        }

        static Account Find(string login)
        {
            if (string.IsNullOrEmpty(login)) return null;
            foreach (Account a in accounts)
                if (string.Equals(a.Login, login, StringComparison.OrdinalIgnoreCase)) return a;
            return null;
        }

        static bool NicknameUsed(string nickname)
        {
            foreach (Account a in accounts)
                if (string.Equals(a.Nickname, nickname, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        static void Save()
        {
            string json = JsonSerializer.Serialize(accounts, new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(dataFile, json);
        }
    }
}
