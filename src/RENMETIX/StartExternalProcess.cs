using System.Diagnostics;

namespace RENMETIX
{
	/// <summary>
	/// Starts another program from a command line whose first part, quoted where it holds
	/// spaces, names the program.
	/// </summary>
	public static class StartExternalProcess
	{
		public static void Start(string commandLine, string workingDirectory, bool runAsAdministrator)
		{
			commandLine = commandLine.TrimStart();
			string fileName;
			string arguments;
			if (commandLine.StartsWith("\""))
			{
				int end = commandLine.IndexOf('"', 1);
				fileName = commandLine.Substring(1, end - 1);
				arguments = commandLine.Substring(end + 1).TrimStart();
			}
			else
			{
				int end = commandLine.IndexOf(' ');
				fileName = end < 0 ? commandLine : commandLine.Substring(0, end);
				arguments = end < 0 ? "" : commandLine.Substring(end + 1).TrimStart();
			}

			var startInfo = new ProcessStartInfo(fileName, arguments)
			{
				WorkingDirectory = workingDirectory,
				UseShellExecute = runAsAdministrator
			};

			// the elevation verb is Windows' own; elsewhere the process starts with the user's rights
			if (runAsAdministrator && System.OperatingSystem.IsWindows())
			{
				startInfo.Verb = "runas";
			}

			Process.Start(startInfo);
		}
	}
}
