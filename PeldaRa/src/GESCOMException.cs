using System;

namespace PeldaRa
{
    /// <summary>Error raised by the processing when a document cannot be handled.</summary>
    public class GESCOMException : Exception
    {
        public GESCOMException(string message) : base(message) { }
        public GESCOMException(string message, Exception innerException) : base(message, innerException) { }
    }
}
