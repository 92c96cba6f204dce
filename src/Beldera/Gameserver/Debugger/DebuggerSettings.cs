/*
 * Holds the base server address that the Debugger prefixes to every request URL.
 */
using UnityEngine;

namespace Beldera.Gameserver.Debugger {
    public class DebuggerSettings:SingletonScriptable<DebuggerSettings> {
        public string serverAddress;
        
    }
}
