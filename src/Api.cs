using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web.Script.Serialization;

namespace RalviFen
{
    public static class Api
    {
        private static readonly HttpClient http = new HttpClient();
        private static readonly JavaScriptSerializer json = new JavaScriptSerializer();

        /// <summary>
        /// POSTs data as JSON to the URL in the "api_url" setting. A reply with "error" throws
        /// an Exception with the server's text.
        /// </summary>
        public static async Task<Dictionary<string, object>> PostAsync(string path, Dictionary<string, object> data)
        {
            string url = Settings.Get("api_url", "http://localhost:5080").TrimEnd('/') + path;
            using (var body = new StringContent(json.Serialize(data), Encoding.UTF8, "application/json"))
            using (var resp = await http.PostAsync(url, body))
            {
                var res = json.Deserialize<Dictionary<string, object>>(await resp.Content.ReadAsStringAsync());
                if (res.ContainsKey("error")) throw new Exception(GetString(res, "error"));
                return res;
            }
        }

        public static Dictionary<string, object> Body(params object[] kv)
        {
            var d = new Dictionary<string, object>();
            for (int i = 0; i + 1 < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
            return d;
        }

        private static object GetValue(Dictionary<string, object> d, string k)
        {
            object v;
            return d.TryGetValue(k, out v) ? v : null;
        }

        public static string GetString(Dictionary<string, object> d, string k) { return Convert.ToString(GetValue(d, k)); }
        public static Dictionary<string, object> GetObject(Dictionary<string, object> d, string k) { return GetValue(d, k) as Dictionary<string, object>; }
        public static long GetLong(Dictionary<string, object> d, string k) { return Convert.ToInt64(GetValue(d, k)); }

        public static string FormatSub(long unix)
        {
            return unix == -1 ? "навсегда" : DateTimeOffset.FromUnixTimeSeconds(unix).LocalDateTime.ToString("dd.MM.yyyy");
        }
    }
}
