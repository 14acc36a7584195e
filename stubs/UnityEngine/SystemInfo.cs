// Stand-in for UnityEngine: SystemInfo of this machine (no graphics device).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public static class SystemInfo
    {
        static string s_Id;

        /// <summary>A SHA-1 (40 hex digits) of this machine's id (/etc/machine-id, else its name), the same on every run.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_Id != null) return s_Id;
                string seed = Environment.MachineName;
                foreach (var f in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                    if (File.Exists(f)) { seed = File.ReadAllText(f).Trim(); break; }
                return s_Id = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(seed))).ToLowerInvariant();
            }
        }

        public static string operatingSystem => RuntimeInformation.OSDescription;
        public static string graphicsDeviceName => "Null Device";
    }
}
