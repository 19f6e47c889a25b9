using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web.Script.Serialization;

namespace RalviFen
{
    /// <summary>
    /// Starts Minecraft Java 1.21.11 with Fabric from the game folder the official launcher
    /// installs, using the Fabric profile and the vanilla profile it inherits from.
    /// </summary>
    public static class McLauncher
    {
        public static Process Launch(string nick, int mem)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ".minecraft");
            string versions = Path.Combine(dir, "versions");
            string profile = Directory.Exists(versions) ? Directory.GetDirectories(versions, "fabric-loader-*-1.21.11")
                .SelectMany(d => Directory.GetFiles(d, "*.json")).OrderBy(f => f).LastOrDefault() : null;
            if (profile == null) throw new Exception("Fabric 1.21.11 не найден. Установите Fabric Loader для 1.21.11 в официальном лаунчере");
            var fabric = Read(profile);
            string id = Path.GetFileName(Path.GetDirectoryName(profile)), parent = (string)fabric["inheritsFrom"];
            var vanilla = Read(Path.Combine(versions, parent, parent + ".json"));

            // Fabric's libraries come first and win over a vanilla one of the same group and name.
            var seen = new HashSet<string>();
            var cp = new List<string>();
            foreach (Dictionary<string, object> lib in Libraries(fabric).Concat(Libraries(vanilla)))
            {
                string[] name = ((string)lib["name"]).Split(':');
                if (!Allowed(lib) || !seen.Add(name[0] + ":" + name[1] + (name.Length > 3 ? ":" + name[3] : ""))) continue;
                var downloads = Api.GetObject(lib, "downloads");
                var art = downloads != null ? Api.GetObject(downloads, "artifact") : null;
                string rel = art != null ? (string)art["path"] : downloads != null ? null :
                    string.Join("/", name[0].Replace('.', '/'), name[1], name[2], name[1] + "-" + name[2] + (name.Length > 3 ? "-" + name[3] : "") + ".jar");
                if (rel != null) cp.Add(Path.Combine(dir, "libraries", rel));
            }
            cp.Add(Path.Combine(versions, parent, parent + ".jar"));

            string component = (string)Api.GetObject(vanilla, "javaVersion")["component"];
            string java = Path.Combine(dir, "runtime", component, "windows-x64", component, "bin", "javaw.exe");
            if (!File.Exists(java)) java = "javaw";
            string args = "-Xmx" + mem + "M -cp " + Quote(string.Join(Path.PathSeparator.ToString(), cp)) + " " + fabric["mainClass"] +
                " --username " + nick + " --uuid " + OfflineUuid(nick) + " --accessToken 0 --version " + id +
                " --gameDir " + Quote(dir) + " --assetsDir " + Quote(Path.Combine(dir, "assets")) +
                " --assetIndex " + Api.GetObject(vanilla, "assetIndex")["id"];
            return Process.Start(new ProcessStartInfo(java, args) { WorkingDirectory = dir, UseShellExecute = false });
        }

        private static Dictionary<string, object> Read(string file)
        {
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Deserialize<Dictionary<string, object>>(File.ReadAllText(file));
        }

        private static IEnumerable<object> Libraries(Dictionary<string, object> profile)
        {
            return profile.ContainsKey("libraries") ? ((IEnumerable)profile["libraries"]).Cast<object>() : Enumerable.Empty<object>();
        }

        // The last rule that matches Windows decides; with no rules a library is always used.
        private static bool Allowed(Dictionary<string, object> lib)
        {
            if (!lib.ContainsKey("rules")) return true;
            bool allowed = false;
            foreach (Dictionary<string, object> rule in (IEnumerable)lib["rules"])
            {
                var os = Api.GetObject(rule, "os");
                if (os == null || !os.ContainsKey("name") || (string)os["name"] == "windows") allowed = (string)rule["action"] == "allow";
            }
            return allowed;
        }

        // The UUID the game gives an offline player: a name-based (version 3) UUID of "OfflinePlayer:" + nick.
        private static string OfflineUuid(string nick)
        {
            byte[] h;
            using (var md5 = MD5.Create()) h = md5.ComputeHash(Encoding.UTF8.GetBytes("OfflinePlayer:" + nick));
            h[6] = (byte)(h[6] & 0x0f | 0x30);
            h[8] = (byte)(h[8] & 0x3f | 0x80);
            return BitConverter.ToString(h).Replace("-", "").ToLowerInvariant().Insert(20, "-").Insert(16, "-").Insert(12, "-").Insert(8, "-");
        }

        private static string Quote(string s) { return "\"" + s + "\""; }
    }
}
