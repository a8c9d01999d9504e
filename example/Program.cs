/*
 * Loads a saved program sequence from the XML file named on the command line. It registers the
 * built-in and measurement statement providers with the sequence, then prints its visible lines
 * indented by nesting. It then runs the sequence and prints the variables of the root block's
 * scope and every parent scope. Exit code is 2 for wrong arguments, 1 when the file cannot be read
 * or the run ends in an abend, and 0 otherwise.
 */
using System;
using System.IO;
using Agilent.B1500.Library;
using Agilent.B1500.Scripting;
using Agilent.B1500.Scripting.Program;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.Scripting.Program.Stubs;
using Agilent.B1500.Scripting.ServiceInterface;

namespace Agilent.B1500.Scripting.Example
{
	/// <summary>
	/// Does the host's part: loads a saved program, lists it, runs it and prints its variables.
	/// </summary>
	public class Program
	{
		public static int Main(string[] args)
		{
			// Exactly one argument, the program file, is accepted; any other count prints the
			// usage text and returns 2.
			if (args.Length != 1)
			{
				Console.Error.WriteLine("usage: mono Example.exe PROGRAM.xml");
				return 2;
			}
			ProgramSequence sequence;
			// Any exception from opening or loading the file is reported by its message and gives
			// exit code 1; the using block closes the reader either way.
			try
			{
				using (StreamReader reader = new StreamReader(args[0]))
				{
					sequence = (ProgramSequence)ModuleLibrary.Load(typeof(ProgramSequence), reader);
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("cannot read program file {0}: {1}", args[0], e.Message);
				return 1;
			}
			SetupProviders(sequence);
			IProgramSequence program = sequence;
			// Walks the components in listing order from the root block until
			// GetNextComponentToScan gives null; components that are not visible print nothing.
			for (IProgramComponent comp = program.Begin; comp != null; comp = comp.GetNextComponentToScan())
			{
				if (comp.IsVisible())
				{
					Console.WriteLine(GetListingLine(comp));
				}
			}
			Console.WriteLine();
			int exitCode = 0;
			// Only ProgramAbendException is caught here: it prints the message, its id and the
			// trimmed listing line of ErrorComponent, sets exit code 1, and the variables are
			// still printed below.
			try
			{
				program.Run();
			}
			catch (ProgramAbendException e)
			{
				Console.WriteLine("ABEND: {0} (error {1})", e.Message, e.NlsMessage.Id);
				Console.WriteLine("at line: {0}", GetListingLine(program.ErrorComponent).Trim());
				exitCode = 1;
			}
			// Starts at the scope instantiated for the root block and follows Parent outward; each
			// scope prints only its own objects, by label and typed value.
			for (IIdentifiableScriptObjectPool scope = sequence.GetInstanciatedScriptObjectPool(sequence.Begin); scope != null; scope = scope.Parent)
			{
				for (int i = 0; i < scope.Count; i++)
				{
					Console.WriteLine("{0} = {1}", scope[i].Label, ((Variable)scope[i]).TypedValue);
				}
			}
			return exitCode;
		}

		/// <summary>
		/// Sets up the built-in statements and the measurement plug-in as the host does.
		/// </summary>
		public static void SetupProviders(ProgramSequence sequence)
		{
			// The built-in set is filled by the sequence itself before it is added to the
			// sequence's provider sets.
			ProgramComponentProviderSet builtins = new ProgramComponentProviderSet(ProviderNames.BuiltInProviderCategory, string.Empty, 0);
			sequence.SetupBuiltinProgramComponentProviderSet(builtins);
			sequence.ProgramComponentProviderSets.Add(builtins);
			// The one measurement plug-in socket provider is registered twice: in a provider group
			// and in a provider set, both named Measurement with Plugin.
			PluginSocketProvider[] plugins = new PluginSocketProvider[] { new PluginSocketProvider(new MeasurePluginProvider()) };
			sequence.ProgramComponentProviderGroupSet.Add(new DefaultProgramComponentProviderGroup(plugins, "Measurement", "Plugin"));
			ProgramComponentProviderSet measurement = new ProgramComponentProviderSet("Measurement", "Plugin", 1);
			measurement.Add(plugins[0]);
			sequence.ProgramComponentProviderSets.Add(measurement);
		}

		private static string GetListingLine(IProgramComponent comp)
		{
			// Only the first line of a component is listed; each indent level adds two spaces, so
			// Indent 2 gives four, and a commented-out line gets the comment-out statement as
			// prefix.
			LineInfo line = comp.GetLineInfo()[0];
			return new string(' ', 2 * line.Indent) + (line.CommentOut ? ProgramComponentStatements.CommentoutStatement : string.Empty) + line.LineString;
		}
	}
}
