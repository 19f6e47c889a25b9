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
                if (res.ContainsKey("error")) throw new Exception(S(res, "error"));
                return res;
            }
        }

        public static Dictionary<string, object> D(params object[] kv)
        {
            var d = new Dictionary<string, object>();
            for (int i = 0; i + 1 < kv.Length; i += 2) d[(string)kv[i]] = kv[i + 1];
            return d;
        }

        private static object V(Dictionary<string, object> d, string k)
        {
            object v;
            return d.TryGetValue(k, out v) ? v : null;
        }

        public static string S(Dictionary<string, object> d, string k) { return Convert.ToString(V(d, k)); }
        public static Dictionary<string, object> O(Dictionary<string, object> d, string k) { return V(d, k) as Dictionary<string, object>; }
        public static long L(Dictionary<string, object> d, string k) { return Convert.ToInt64(V(d, k)); }

        public static string FormatSub(long unix)
        {
            return unix == -1 ? "навсегда" : DateTimeOffset.FromUnixTimeSeconds(unix).LocalDateTime.ToString("dd.MM.yyyy");
        }
    }
}
