// Stand-in for the CommandLineParser 1.9 library, which the package registry no longer serves: only
// the members that XamlWpfGenerator calls, written from how it calls them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace CommandLine
{
	/// <summary>
	/// Marks a string property that takes its value from -shortName or --longName.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class OptionAttribute : Attribute
	{
		public OptionAttribute(char shortName, string longName)
		{
			ShortName = shortName;
			LongName = longName;
		}

		public char ShortName { get; private set; }

		public string LongName { get; private set; }

		public bool Required { get; set; }

		public string HelpText { get; set; }
	}

	/// <summary>
	/// Marks the IParserState property that receives the errors of a failed parse.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property)]
	public sealed class ParserStateAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks the method that returns the usage text.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class HelpOptionAttribute : Attribute
	{
	}

	/// <summary>
	/// The errors of the last failed parse.
	/// </summary>
	public interface IParserState
	{
		IList<string> Errors { get; }
	}

	/// <summary>
	/// Thrown when the options class itself is malformed.
	/// </summary>
	public class ParserException : Exception
	{
		public ParserException(string message) : base(message)
		{
		}
	}

	public class Parser
	{
		private class ParserState : IParserState
		{
			public ParserState()
			{
				Errors = new List<string>();
			}

			public IList<string> Errors { get; private set; }
		}

		public static readonly Parser Default = new Parser();

		/// <summary>
		/// Fills the options' [Option] properties from args. On --help, or on any error, writes the
		/// [HelpOption] text to standard error and returns false; errors, without --help, are first
		/// recorded in a new parser state on the [ParserState] property.
		/// </summary>
		public bool ParseArguments(string[] args, object options)
		{
			var type = options.GetType();
			var optionProperties = type.GetProperties()
				.Select((p) => new { Property = p, Option = p.GetCustomAttribute<OptionAttribute>() })
				.Where((o) => o.Option != null).ToList();
			var byName = new Dictionary<string, PropertyInfo>();
			foreach (var o in optionProperties)
			{
				foreach (var name in new[] { "-" + o.Option.ShortName, "--" + o.Option.LongName })
				{
					if (byName.ContainsKey(name))
					{
						throw new ParserException("Option '" + name + "' is defined twice.");
					}
					byName.Add(name, o.Property);
				}
			}

			var errors = new List<string>();
			var given = new HashSet<PropertyInfo>();
			var help = false;
			for (var i = 0; i < args.Length; i++)
			{
				PropertyInfo property;
				if (args[i] == "--help")
				{
					help = true;
				}
				else if (!byName.TryGetValue(args[i], out property))
				{
					errors.Add("Unknown option '" + args[i] + "'.");
				}
				else if (i + 1 == args.Length)
				{
					errors.Add("Option '" + args[i] + "' has no value.");
				}
				else
				{
					property.SetValue(options, args[++i]);
					given.Add(property);
				}
			}
			foreach (var o in optionProperties.Where((o) => o.Option.Required && !given.Contains(o.Property)))
			{
				errors.Add("Required option '-" + o.Option.ShortName + ", --" + o.Option.LongName + "' is missing.");
			}
			if (errors.Count == 0 && !help)
			{
				return true;
			}

			// --help asks for the usage alone, without the errors of the other arguments.
			if (!help)
			{
				var state = new ParserState();
				errors.ForEach(state.Errors.Add);
				var stateProperty = type.GetProperties().FirstOrDefault((p) => p.IsDefined(typeof(ParserStateAttribute)));
				if (stateProperty != null)
				{
					stateProperty.SetValue(options, state);
				}
			}
			var helpMethod = type.GetMethods().FirstOrDefault((m) => m.IsDefined(typeof(HelpOptionAttribute)));
			if (helpMethod != null)
			{
				Console.Error.WriteLine(helpMethod.Invoke(options, null));
			}
			return false;
		}
	}
}

namespace CommandLine.Text
{
	/// <summary>
	/// Usage text: a heading, the lines that a handler adds, then one line per option.
	/// </summary>
	public class HelpText
	{
		private readonly List<string> lines = new List<string>();

		public static HelpText AutoBuild(object options, Action<HelpText> onError, bool verbsIndex)
		{
			var help = new HelpText();
			var assembly = Assembly.GetEntryAssembly().GetName();
			help.lines.Add(assembly.Name + " " + assembly.Version);
			onError(help);
			foreach (var option in options.GetType().GetProperties().Select((p) => p.GetCustomAttribute<OptionAttribute>()).Where((o) => o != null))
			{
				help.lines.Add(string.Format("  -{0}, --{1}\t{2}{3}", option.ShortName, option.LongName, option.Required ? "Required. " : "", option.HelpText));
			}
			return help;
		}

		/// <summary>
		/// Adds the errors recorded in the options' [ParserState] property.
		/// </summary>
		public static void DefaultParsingErrorsHandler(object options, HelpText current)
		{
			var stateProperty = options.GetType().GetProperties().FirstOrDefault((p) => p.IsDefined(typeof(ParserStateAttribute)));
			var state = stateProperty == null ? null : (IParserState)stateProperty.GetValue(options);
			if (state != null && state.Errors.Count > 0)
			{
				current.lines.Add("ERROR(S):");
				current.lines.AddRange(state.Errors.Select((e) => "  " + e));
			}
		}

		public static implicit operator string(HelpText help)
		{
			return help.ToString();
		}

		public override string ToString()
		{
			return string.Join(Environment.NewLine, lines);
		}
	}
}
