/*
 * Signals invalid command-line arguments; Main catches it to print the message followed by the
 * help text.
 */
using System;

namespace Rebex.Samples
{
	/// <summary>
	/// Custom exception class.
	/// </summary>
	public class SampleException : Exception
	{
		public SampleException(string message) : base(message)
		{
		}

		public SampleException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
