// Replaces Seagull.Security.ScopedSecurityContext (plain stand-in): the program opens one around
// its permission checks, choosing whether the security centre may show messages. This centre
// shows none, so a scope holds nothing.
using System;

namespace Seagull.Security
{
    public class ScopedSecurityContext : IDisposable
    {
        public enum UISuppression
        {
            Enable,
            Suppress,
            GUIErrorsDisabled,
            Both
        }

        public ScopedSecurityContext()
        {
        }

        public ScopedSecurityContext(UISuppression mode)
        {
        }

        public void Dispose()
        {
        }
    }
}
