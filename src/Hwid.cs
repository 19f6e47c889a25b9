using System;
using System.Security.Cryptography;
using System.Text;

namespace RalviFen
{
    public static class Hwid
    {
        // Lazy computes it once, even when two threads ask at the same time.
        private static readonly Lazy<string> id = new Lazy<string>(() =>
        {
            string raw = Environment.MachineName + "|" + Environment.ProcessorCount + "|" +
                Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER") + "|" + Native.TotalRamMb();
            using (var sha = SHA256.Create())
                return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(raw))).Replace("-", "");
        });

        public static string Get() { return id.Value; }
    }
}
