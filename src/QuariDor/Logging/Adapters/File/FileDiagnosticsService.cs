using System;
using System.IO;

namespace QuariDor.Logging.Adapters.File
{
	/// <summary>
	/// Records what the add-in does, for diagnosing it later.
	/// </summary>
	public interface IDiagnosticsService
	{
		void Info(string source, string message);
	}

	/// <summary>
	/// The logger that the type T resolves.
	/// </summary>
	public interface ILogger<T>
	{
		void Info(string source, string message);
	}

	/// <summary>
	/// Appends one timestamped line per call to QuariDor.log in the user's local application data folder.
	/// </summary>
	public class FileDiagnosticsService : IDiagnosticsService
	{
		private static readonly object Gate = new object();

		public static string LogFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "QuariDor", "QuariDor.log");

		public void Info(string source, string message)
		{
			lock (Gate)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(LogFilePath));
				System.IO.File.AppendAllText(LogFilePath, $"{DateTime.UtcNow:O} INFO [{source}] {message}{Environment.NewLine}");
			}
		}
	}

	public sealed class FileLogger<T> : FileDiagnosticsService, ILogger<T>
	{
	}
}
