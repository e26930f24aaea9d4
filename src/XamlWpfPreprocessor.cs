/*
 * Reads a JSON file describing a WPF project's XAML inputs and runs the MSBuild MarkupCompilePass1
 * task on them to generate code files. XamlItem and XamlEngine are minimal ITaskItem and
 * IBuildEngine implementations that let the task run outside an MSBuild host. No exception reaches
 * the caller: failures are logged as warnings and an empty sequence is returned. On success, the
 * result lists the paths where the generated files are expected.
 */
using log4net;
using Microsoft.Build.Framework;
using Microsoft.Build.Tasks.Windows;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace XamlWpfGenerator
{
	/// <summary>
	/// Json.NET binds JSON keys to these properties by name, ignoring case, so a key whose name
	/// differs leaves its property null.
	/// </summary>
	public class XamlWpfCommndLineArgs
	{
		public string Languge { get; set; }
		public string SourceExtension { get; set; }
		public string OutputPath { get; set; }
		public string AssemblyName { get; set; }
		public string BasePath { get; set; }
		public IEnumerable<string> ApplicationXamlList { get; set; }
		public IEnumerable<string> PageXamlList { get; set; }
		public IEnumerable<string> SourceFiles { get; set; }
		public IEnumerable<string> AssemblyReferences { get; set; }
	}

	static class XamlWpfPreprocessor
	{
		internal static readonly ILog Log = LogManager.GetLogger("CAST.Analyzer.DotNet");

		internal static IEnumerable<string> GenerateXamlSource(string filepath)
		{
			XamlWpfCommndLineArgs jsonData = new XamlWpfCommndLineArgs();
			var applicationItems = new List<string>();
			var pageItems = new List<string>();
			var succeeded = false;

			try
			{
				jsonData = JsonConvert.DeserializeObject<XamlWpfCommndLineArgs>(File.ReadAllText(filepath));

				// If either list is absent, ToList throws. The catch below logs this, and
				// whichever list was not yet read stays empty.
				applicationItems = jsonData.ApplicationXamlList as List<string> ?? jsonData.ApplicationXamlList.ToList();
				pageItems = jsonData.PageXamlList as List<string> ?? jsonData.PageXamlList.ToList();
			}
			catch (Exception ex)
			{
				Log.WarnFormat("DOTNET.0138:An unexpected exception occured during the processing of XAML files. The exception message is: {0}", ex.Message);
			}

			try
			{
				// When there is nothing to compile, this returns empty without logging the
				// generation-failure warning below.
				if (applicationItems.Count == 0 && pageItems.Count == 0)
				{
					return Enumerable.Empty<string>();
				}

				// The compiler needs these framework and WPF assemblies to resolve XAML types.
				// They are located through types they define, and the project's own references are
				// appended after them.
				var assemblyReferences = new[]
				{
					typeof(Uri).Assembly.Location,
					typeof(System.Windows.Point).Assembly.Location,
					typeof(System.Windows.Application).Assembly.Location,
					typeof(System.Windows.Ink.ApplicationGesture).Assembly.Location
				};

				if (jsonData.AssemblyReferences != null)
				{
					assemblyReferences = assemblyReferences.Concat(jsonData.AssemblyReferences).ToArray();
				}

				// Every path is wrapped in a XamlItem because the task takes ITaskItem arrays. The
				// engine receives the task's log events.
				var mc = new MarkupCompilePass1
				{
					ApplicationMarkup = applicationItems.Select((e) => new XamlItem(e)).Cast<ITaskItem>().ToArray(),
					PageMarkup = pageItems.Select((e) => new XamlItem(e)).Cast<ITaskItem>().ToArray(),
					SourceCodeFiles = jsonData.SourceFiles.Select((f) => new XamlItem(f)).Cast<ITaskItem>().ToArray(),
					AssemblyName = jsonData.AssemblyName,
					Language = jsonData.Languge,
					LanguageSourceExtension = jsonData.SourceExtension,
					OutputPath = jsonData.OutputPath,
					References = assemblyReferences.Select((e) => new XamlItem(e)).Cast<ITaskItem>().ToArray(),
					BuildEngine = new XamlEngine()
				};

				// Execute returns false on compile errors. Those errors reach only the debug log,
				// through XamlEngine.
				succeeded = mc.Execute();
			}
			catch (Exception ex)
			{
				Log.WarnFormat("DOTNET.0138:An unexpected exception occured during the processing of XAML files. The exception message is: {0}", ex.Message);
			}

			if (!succeeded)
			{
				Log.WarnFormat("DOTNET.0035:Could not generate {0} files from XAML files. The analysis results may be incomplete.", jsonData.SourceExtension);
				return Enumerable.Empty<string>();
			}

			// For example, "Views\Main.xaml" with OutputPath "obj" and SourceExtension ".cs" gives
			// Path.Combine("obj", "Main.g.cs"). The sequence is lazy and is built only when
			// enumerated.
			return applicationItems.Concat(pageItems).Select((e) => Path.Combine(jsonData.OutputPath, Path.GetFileNameWithoutExtension(e) + ".g" + jsonData.SourceExtension));
		}

		/// <summary>
		/// Carries only an item path. Metadata reads return empty or null, and metadata writes are
		/// ignored.
		/// </summary>
		private class XamlItem : ITaskItem
		{
			public XamlItem(string path)
			{
				ItemSpec = path;
			}

			public string ItemSpec { get; set; }

			public string GetMetadata(string metadataName)
			{
				return "";
			}

			public void SetMetadata(string metadataName, string metadataValue)
			{
			}

			public void RemoveMetadata(string metadataName)
			{
			}

			public void CopyMetadataTo(ITaskItem destinationItem)
			{
			}

			public IDictionary CloneCustomMetadata()
			{
				return null;
			}

			public ICollection MetadataNames
			{
				get { return null; }
			}

			public int MetadataCount
			{
				get { return 0; }
			}
		}

		/// <summary>
		/// Sends every build event to Log.Debug and reports nested project builds as successful, so
		/// the task runs without an MSBuild host.
		/// </summary>
		private class XamlEngine : IBuildEngine
		{
			public void LogErrorEvent(BuildErrorEventArgs e)
			{
				Log.Debug(e.Message);
			}

			public void LogWarningEvent(BuildWarningEventArgs e)
			{
				Log.Debug(e.Message);
			}

			public void LogMessageEvent(BuildMessageEventArgs e)
			{
				Log.Debug(e.Message);
			}

			public void LogCustomEvent(CustomBuildEventArgs e)
			{
				Log.Debug(e.Message);
			}

			public bool BuildProjectFile(string projectFileName, string[] targetNames, IDictionary globalProperties, IDictionary targetOutputs)
			{
				return true;
			}

			public bool ContinueOnError
			{
				get { return true; }
			}

			public int LineNumberOfTaskNode
			{
				get { return 0; }
			}

			public int ColumnNumberOfTaskNode
			{
				get { return 0; }
			}

			public string ProjectFileOfTaskNode
			{
				get { return @"c:\work\dummy.proj"; }
			}
		}
	}
}
