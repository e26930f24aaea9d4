/*
 * Defines the required -f/--filePath option and the usage text shown when the arguments are
 * invalid.
 */
using CommandLine;
using CommandLine.Text;

namespace XamlWpfGenerator
{
	internal class CommandLineOptions
	{
		[Option('f', "filePath", Required = true, HelpText = "Specifies the filepath that contains command data path of all files.")]
		public string filePath { get; set; }

		[ParserState]
		public IParserState LastParserState { get; set; }

		[HelpOption]
		public string GetUsage()
		{
			// Builds help from the option attributes and appends any parse errors that the parser
			// recorded in LastParserState.
			return HelpText.AutoBuild(this, (HelpText current) => HelpText.DefaultParsingErrorsHandler(this, current), false);
		}
	}
}
