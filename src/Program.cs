/*
 * Parses the command line and, if it is valid, runs XAML code generation on the settings file
 * named by -f.
 */
using CommandLine;
using System;

namespace XamlWpfGenerator
{
	class Program
	{
		private const int ExitCodeFail = 160;

		static void Main(string[] args)
		{
			var options = new CommandLineOptions();
			try
			{
				// A missing -f value or a parser exception ends the process with ExitCodeFail
				// before any generation starts.
				if (!Parser.Default.ParseArguments(args, options))
				{
					Environment.Exit(ExitCodeFail);
				}
			}
			catch (ParserException)
			{
				Environment.Exit(ExitCodeFail);
			}

			XamlWpfPreprocessor.GenerateXamlSource(options.filePath);
		}
	}
}
