// Stand-in for the loader's web API, a sign-in and licence server, for local runs and tests.
// Accounts and tokens live in memory only. It refuses every key and every launch: nothing here
// gives a subscription.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace RalviFen.Stubs
{
    public class ApiServer
    {
        private class Account { public string Login, Password, Hwid; public long Uid; }

        private readonly HttpListener listener = new HttpListener();
        private readonly JavaScriptSerializer json = new JavaScriptSerializer();
        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 5080;
            new ApiServer(port);
            Console.WriteLine("Stand-in API on http://localhost:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public ApiServer(int port)
        {
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                Dictionary<string, object> reply;
                try
                {
                    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                    reply = Answer(ctx.Request.Url.AbsolutePath, json.Deserialize<Dictionary<string, object>>(body) ?? new Dictionary<string, object>());
                }
                catch (Exception ex)
                {
                    ctx.Response.StatusCode = 400;
                    reply = new Dictionary<string, object> { { "error", ex.Message } };
                }
                byte[] bytes = Encoding.UTF8.GetBytes(json.Serialize(reply));
                ctx.Response.ContentType = "application/json; charset=utf-8";
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        private Dictionary<string, object> Answer(string path, Dictionary<string, object> req)
        {
            string login = Field(req, "login"), password = Field(req, "password");
            Account acc;
            switch (path)
            {
                case "/api/register":
                    if (accounts.ContainsKey(login)) throw new Exception("Логин уже занят");
                    acc = new Account { Login = login, Password = password, Hwid = Field(req, "hwid"), Uid = accounts.Count + 1 };
                    accounts[login] = acc;
                    return new Dictionary<string, object> { { "uid", acc.Uid } };
                case "/api/login":
                    if (!accounts.TryGetValue(login, out acc) || acc.Password != password) throw new Exception("Неверный логин или пароль");
                    if (acc.Hwid != Field(req, "hwid")) throw new Exception("Аккаунт привязан к другому ПК");
                    string token = Guid.NewGuid().ToString("N");
                    tokens[token] = acc;
                    return new Dictionary<string, object> { { "token", token }, { "user", User(acc) } };
                case "/api/activate":
                    Known(req);
                    throw new Exception("Ключ недействителен или уже использован");
                case "/api/launch":
                    Known(req);
                    throw new Exception("Нет активной подписки");
                default:
                    throw new Exception("Неизвестный запрос " + path);
            }
        }

        private void Known(Dictionary<string, object> req)
        {
            if (!tokens.ContainsKey(Field(req, "token"))) throw new Exception("Сессия недействительна, войдите заново");
        }

        private static string Field(Dictionary<string, object> req, string key)
        {
            object v;
            return req.TryGetValue(key, out v) ? Convert.ToString(v) : "";
        }

        private static Dictionary<string, object> User(Account acc)
        {
            return new Dictionary<string, object> { { "login", acc.Login }, { "uid", acc.Uid }, { "sub_until", 0 }, { "sub_active", false } };
        }
    }
}
