// Stand-in for the outside component library's console logging, written from its callers.
using System;

namespace Rebex
{
	public enum LogLevel
	{
		Error
	}

	public class ConsoleLogWriter
	{
		private readonly LogLevel _level;

		public ConsoleLogWriter(LogLevel level)
		{
			_level = level;
		}

		// Prints an entry of the writer's level or above.
		internal void Write(LogLevel level, string source, string message)
		{
			if (level >= _level)
				Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}: {3}", DateTime.Now, level.ToString().ToUpperInvariant(), source, message);
		}
	}
}
