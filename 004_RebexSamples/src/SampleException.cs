using System;

namespace Rebex.Samples
{
    // Represents a sample exception.
    // It is thrown when the appplication detects invalid argument specified.
    public class SampleException : Exception
    {
        /// <summary>
        /// Main catches this type to print the usage help before the message.
        /// </summary>
        public SampleException(string message) : base(message) { }

        public SampleException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
