// Stand-in for the engine's host (not a Unity API): where the HTTP stand-ins send a request for a host the code names.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>Host map of the HTTP stand-ins: "host:port" (or "host") the code names → "host:port" (or "host") on this machine,
        /// e.g. "api.example:8041" → "127.0.0.1:5123". The start or a test fills it.</summary>
        public static Dictionary<string, string> HostMap { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The address a request for uri goes to: its host and port replaced as HostMap says, else unchanged.</summary>
        public static Uri MapUri(Uri uri)
        {
            if (uri == null || !uri.IsAbsoluteUri || uri.IsFile) return uri;
            if (!HostMap.TryGetValue(uri.Host + ":" + uri.Port, out var to) && !HostMap.TryGetValue(uri.Host, out to)) return uri;
            var b = new UriBuilder(uri);
            int colon = to.LastIndexOf(':');
            if (colon > 0 && int.TryParse(to.Substring(colon + 1), out int port)) { b.Host = to.Substring(0, colon); b.Port = port; }
            else b.Host = to;
            return b.Uri;
        }
    }
}
