using System;

namespace _3PStart.Logic
{
    // thrown when the new version copied from the server doesn't verify
    public class InstallationException : Exception
    {
        public InstallationException(string message) : base(message)
        {
        }
    }
}
