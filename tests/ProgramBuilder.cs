using System.Collections.Generic;
using Agilent.B1500.DataModels;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Xunit;

// ProgramSequence keeps its clipboard in a static field: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Agilent.B1500.Scripting.Program.Tests
{
	/// <summary>
	/// Builds a program as a user does: a sequence set up as the example sets it up,
	/// statements created by the offered providers and inserted at a selected line.
	/// </summary>
	internal class ProgramBuilder
	{
		/// <summary>
		/// Owns the sequence under test. The clipboard is static, so copy and paste can reach past
		/// this instance.
		/// </summary>
		public readonly ProgramSequence Sequence = new ProgramSequence();

		public ProgramBuilder()
		{
			// Registers the offered providers. Add finds statements only by a provider's name, so
			// nothing can be inserted before this runs.
			Example.Program.SetupProviders(Sequence);
		}

		public LocalVariablesDefinitionSubblock Locals
		{
			// The cast assumes the first component scanned after Begin is the local variables
			// block, as set up here.
			get { return (LocalVariablesDefinitionSubblock)Sequence.Begin.GetNextComponentToScan(); }
		}

		/// <summary>The root BLOCK line.</summary>
		public ProgramComponent Root
		{
			// The BLOCK line follows the local variables block. New top-level statements are
			// inserted at it.
			get { return Locals.NextSibling; }
		}

		/// <summary>
		/// Defines a numeric local. Returns the BLOCK line so a statement can be inserted right
		/// after the definition.
		/// </summary>
		public ProgramComponent Numeric(string name, double value)
		{
			NumericVariableDefinition def = (NumericVariableDefinition)Locals.CreateNumericVariableDefinition();
			def.Name = name;
			def.Value = new FullScaleQualifiedDouble(value);
			Locals.Add(def);
			return Root;
		}

		/// <summary>
		/// Flattens every provider set in order and keeps duplicates.
		/// </summary>
		public static string[] Names(IProgramComponentProviderSetCollection candidates)
		{
			List<string> names = new List<string>();
			for (int i = 0; i < candidates.Count; i++)
			{
				for (int j = 0; j < candidates[i].Count; j++)
				{
					names.Add(candidates[i][j].Name);
				}
			}
			return names.ToArray();
		}

		/// <summary>Inserts a statement offered at <paramref name="at"/>, found by its provider's name.</summary>
		public ProgramComponent Add(ProgramComponent at, string name)
		{
			// The name must be among these candidates. If several match, the last one found is
			// used.
			IProgramComponentProviderSetCollection candidates = ((IProgramSequence)Sequence).GetProviderCandidates(at);
			IProgramComponentProvider provider = null;
			for (int i = 0; i < candidates.Count; i++)
			{
				for (int j = 0; j < candidates[i].Count; j++)
				{
					if (candidates[i][j].Name == name)
					{
						provider = candidates[i][j];
					}
				}
			}
			IProgramComponent comp = provider.CreateProgramComponent();
			Sequence.InitializeComponent(comp);
			// Insertion follows the selection, so clearing it first leaves `at` as the only
			// selected line.
			Sequence.ClearComponentSelection();
			Sequence.SelectComponent(at);
			Sequence.InsertComponent(comp);
			return (ProgramComponent)comp;
		}

		public AssignLine Assign(ProgramComponent at, string variable, string expression)
		{
			AssignLine line = (AssignLine)Add(at, "ASSIGN");
			line.Variable = variable;
			line.Expression = expression;
			return line;
		}

		/// <summary>Inserts IF; returns its IF line.</summary>
		public IfSubblock If(ProgramComponent at, string expression)
		{
			// An IF block's first child is its IF line. Body lines are inserted at it.
			IfSubblock sub = (IfSubblock)((IfBlock)Add(at, "IF")).FirstChild;
			sub.Expression = expression;
			return sub;
		}

		/// <summary>Inserts FOR; returns its FOR line.</summary>
		public ForSubblock For(ProgramComponent at, string variable, string from, string to, string step)
		{
			ForSubblock sub = (ForSubblock)((ForBlock)Add(at, "FOR")).FirstChild;
			sub.Variable = variable;
			sub.From = from;
			sub.To = to;
			sub.Step = step;
			return sub;
		}

		/// <summary>Inserts BLOCK with ON ERROR and FINALLY; returns the BLOCK, ON ERROR and FINALLY lines.</summary>
		public ProgramComponent[] Block(ProgramComponent at)
		{
			ProgramComponent trySub = ((TryBlock)Add(at, "BLOCK")).FirstChild;
			ProgramComponent onError = Add(trySub, "ON ERROR");
			// FINALLY is inserted at ON ERROR so that it comes after it. Order: BLOCK line, ON
			// ERROR line, FINALLY line.
			return new ProgramComponent[] { trySub, onError, Add(onError, "FINALLY") };
		}

		/// <summary>
		/// Returns the last sibling. Inserting there puts the new line after the whole block, not
		/// inside its first branch.
		/// </summary>
		public static ProgramComponent End(ProgramComponent subblock)
		{
			ProgramComponent comp = subblock;
			while (comp.NextSibling != null)
			{
				comp = comp.NextSibling;
			}
			return comp;
		}

		public static string[] Listing(ProgramSequence sequence)
		{
			List<string> lines = new List<string>();
			// Lists only visible lines, one per component from its first line info. For example,
			// Indent 1 with CommentOut gives "  //" and then the text.
			for (IProgramComponent comp = ((IProgramSequence)sequence).Begin; comp != null; comp = comp.GetNextComponentToScan())
			{
				if (comp.IsVisible())
				{
					LineInfo info = comp.GetLineInfo()[0];
					lines.Add(new string(' ', 2 * info.Indent) + (info.CommentOut ? "//" : string.Empty) + info.LineString);
				}
			}
			return lines.ToArray();
		}

		public string[] Listing()
		{
			return Listing(Sequence);
		}

		public void Run()
		{
			((IProgramSequence)Sequence).Run();
		}

		public static ScriptDataType Value(ProgramSequence sequence, string name)
		{
			// Reads from the pool instanced at Begin, so values can be checked after a run.
			IdentifiableScriptObjectPool pool = (IdentifiableScriptObjectPool)sequence.GetInstanciatedScriptObjectPool(sequence.Begin);
			return ((Variable)pool.QueryObject(name)).TypedValue;
		}

		public double Number(string name)
		{
			// The invariant culture lets "0.5" parse the same under any current culture.
			return double.Parse(Value(Sequence, name).ToString(), System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>Runs and expects the run to end normally.</summary>
		public void RunAndAssert(string name, double expected)
		{
			// An abnormal end makes Run throw ProgramAbendException, so the assertion is never
			// reached.
			Run();
			Assert.Equal(expected, Number(name));
		}
	}
}
