using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace XamlWpfGenerator.Tests
{
	public class CommandLineTests
	{
		/// <summary>
		/// Without -f, with an unknown option, or with --help, the program prints its usage with the
		/// errors to standard error and exits with 160.
		/// </summary>
		[Theory]
		[InlineData("", "Required option '-f, --filePath' is missing.")]
		[InlineData("-x", "Unknown option '-x'.")]
		[InlineData("--help", "Required. Specifies the filepath")]
		public void PrintsUsageAndFails(string arguments, string expected)
		{
			var exe = Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "src", "bin", "Debug", "net48", "XamlWpfGenerator.exe");
			var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments)
			{
				RedirectStandardError = true,
				UseShellExecute = false
			};
			using (var process = Process.Start(start))
			{
				var error = process.StandardError.ReadToEnd();
				process.WaitForExit();

				Assert.Equal(160, process.ExitCode);
				Assert.Contains(expected, error);
				Assert.Contains("-f, --filePath", error);
			}
		}
	}
}
