using System;

namespace _3PStart.Logic
{
    // thrown when an old version can't be removed because DORMENIX still runs from it
    public class VersionInUseException : Exception
    {
        public VersionInUseException(string message) : base(message)
        {
        }
    }
}
