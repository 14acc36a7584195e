using System.Runtime.CompilerServices;
using UnityEngine;

namespace Tests.Framework
{
    /// <summary>
    /// The login-server stand-in for the whole test run: every scene that pushes the login panel (its version check)
    /// reaches it on this machine, never the host the code names.
    /// </summary>
    static class LoginHost
    {
        public static readonly StandIns.LoginServer Server = new StandIns.LoginServer();

        [ModuleInitializer]
        internal static void Map() => EngineHost.HostMap["api.example:8041"] = Server.Address;
    }
}
