/*
 * xUnit tests that drive ProgramSequence the way a user edits a program. ProgramBuilder picks a
 * statement by its provider's name from those offered at a line, selects that line and inserts the
 * statement there. Each test then checks the listing, the values left in the variable pool after a
 * run, or the state of the sequence. Each run applies the initial values of the local variables
 * again, so a test can run the same program twice and compare fresh results. The clipboard test
 * checks that the clipboard is shared by all sequences.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Agilent.B1500.DataModels;
using Agilent.B1500.Library;
using Agilent.B1500.Library.ServiceInterface;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.Scripting.Program.Stubs;
using Agilent.B1500.Transport;
using Xunit;

namespace Agilent.B1500.Scripting.Program.Tests
{
	/// <summary>
	/// One test a job of the program model.
	/// </summary>
	public class JobTests
	{
		[Fact]
		public void Edit_InsertsOfferedStatementWithItsMandatorySubblocks()
		{
			ProgramBuilder b = new ProgramBuilder();
			string[] offered = ProgramBuilder.Names(((IProgramSequence)b.Sequence).GetProviderCandidates(b.Root));
			// The root BLOCK line is offered every kind of statement in this order, including the
			// ON ERROR and FINALLY subblocks that a BLOCK line may take.
			Assert.Equal(new[] { "MEASURE", "BLOCK", "IF", "LOOP", "FOR", "ASSIGN", "COMMENT", "ERROR", "END", "ON ERROR", "FINALLY" }, offered);

			ForSubblock forLine = b.For(b.Root, "I", "1", "2", "1");
			// Inserting at the FOR line makes LOOP the first statement of the FOR body, and the
			// LOOP comes with its END LOOP line. Listing indents two spaces per level, so BLOCK is
			// at level 0, FOR at level 1 and LOOP at level 2.
			b.Add(forLine, "LOOP");
			Assert.Equal(new[] { "Local Variables Definition", "BLOCK", "  FOR I = 1 TO 2 STEP 1", "    LOOP", "    END LOOP", "  NEXT I", "END BLOCK" }, b.Listing());
		}

		[Fact]
		public void Listing_ShowsIndentBreakPointAndCommentOut()
		{
			ProgramBuilder b = new ProgramBuilder();
			// The assignment sits inside an IF, which sits inside the root BLOCK, so its indent is
			// 2.
			AssignLine inner = b.Assign(b.If(b.Root, "1"), "_VAR", "2");
			inner.BreakPointOn = true;
			inner.CommentOutOn = true;

			LineInfo info = inner.GetLineInfo()[0];
			Assert.Equal("_VAR = 2", info.LineString);
			Assert.Equal(2, info.Indent);
			Assert.True(info.BreakPointVisible);
			Assert.True(info.CommentOut);
			Assert.False(b.Root.GetLineInfo()[0].BreakPointVisible);

			ProgramComponent block = b.Block(b.Root)[0];
			// In BlockWise mode, selecting the BLOCK line selects the whole block, so commenting
			// it out also marks its END BLOCK line.
			b.Sequence.ComponentSelectionMode = ComponentSelectionMode.BlockWise;
			b.Sequence.SelectComponent(block);
			b.Sequence.CommentOutSelectedComponent();
			Assert.True(ProgramBuilder.End(block).GetLineInfo()[0].CommentOut);
		}

		[Fact]
		public void LocalVariables_DefaultNamesRenamesOrderAndInitialValues()
		{
			ProgramBuilder b = new ProgramBuilder();
			LocalVariablesDefinitionSubblock locals = b.Locals;
			// Each kind of definition has its own prefix and its own counter, so the second
			// numeric definition is NUM1 while the others still end in 0.
			INumericVariableDefinition num = locals.CreateNumericVariableDefinition();
			locals.Add(num);
			IStringVariableDefinition str = locals.CreateStringVariableDefinition();
			locals.Add(str);
			IChannelVariableDefinition mod = locals.CreateChannelVariableDefinition();
			locals.Add(mod);
			VectorDataVariableDefinition vect = (VectorDataVariableDefinition)locals.CreateVectorDataVariableDefinition();
			locals.Add(vect);
			INumericVariableDefinition num1 = locals.CreateNumericVariableDefinition();
			locals.Add(num1);
			Assert.Equal(new[] { "NUM0", "STR0", "MOD0", "VECT0", "NUM1" }, Array.ConvertAll(locals.LocalVariableDefinitions, d => d.Name));

			// A rename is checked when it is assigned: a name already in use throws, and so does a
			// name that starts with a digit.
			Assert.Throws<VariableNameDuplicatedException>(() => num1.Name = "NUM0");
			Assert.Throws<InvalidLabelAsUserDefinedObjectException>(() => num1.Name = "1X");
			num1.Name = "COUNT";
			// COUNT moves before NUM0, MOD0 moves after VECT0 and STR0 is removed, which gives
			// COUNT, NUM0, VECT0, MOD0.
			locals.MoveBefore(num1, num);
			locals.MoveAdter(mod, vect);
			locals.Remove(str);
			Assert.Equal(new[] { "COUNT", "NUM0", "VECT0", "MOD0" }, Array.ConvertAll(locals.LocalVariableDefinitions, d => d.Name));

			((NumericVariableDefinition)num).Value = new FullScaleQualifiedDouble(2.5);
			// A FromTo vector of 3 points from 1 to 2 is evenly spaced, 0.5 apart: [1, 1.5, 2].
			vect.Count = new IntegralQualifiedDouble(3);
			vect.FromToFromValue = new FullScaleQualifiedDouble(1);
			vect.FromToToValue = new FullScaleQualifiedDouble(2);
			b.Run();
			Assert.Equal(2.5, b.Number("NUM0"));
			Assert.Equal("[1, 1.5, 2]", ProgramBuilder.Value(b.Sequence, "VECT0").ToString());
			// In FromStep mode the 3 points start at 10 and add -1 each time, giving [10, 9, 8];
			// the next Run applies the changed settings.
			vect.Type = InitialValueType.FromStep;
			vect.FromStepFromValue = new FullScaleQualifiedDouble(10);
			vect.FromStepStepValue = new FullScaleQualifiedDouble(-1);
			b.Run();
			Assert.Equal("[10, 9, 8]", ProgramBuilder.Value(b.Sequence, "VECT0").ToString());
		}

		[Fact]
		public void Run_ExecutesStatementsAndSkipsComments()
		{
			ProgramBuilder b = new ProgramBuilder();
			b.Numeric("SUM", 0);
			b.Numeric("N", 0);
			b.Locals.Add(b.Locals.CreateStringVariableDefinition());
			ProgramComponent last = b.Add(b.Root, "COMMENT");
			ForSubblock forLine = b.For(last, "N", "1", "10", "1");
			IfSubblock exitIf = b.If(forLine, "N > 3");
			b.Add(exitIf, "EXIT FOR");
			b.Assign(ProgramBuilder.End(exitIf), "SUM", "SUM + N");
			b.Assign(ProgramBuilder.End(forLine), "SUM", "SUM * 100").CommentOutOn = true;
			// forLine.Parent is the FOR block, and its next sibling is the commented-out line
			// after NEXT, so the LOOP goes after that line.
			ProgramComponent loop = b.Add(forLine.Parent.NextSibling, "LOOP");
			// The component scanned after the LOOP block is its LOOP line, so the decrement
			// becomes the first statement of the loop body.
			AssignLine dec = b.Assign(loop.GetNextComponentToScan(), "N", "N - 1");
			IfSubblock loopIf = b.If(dec, "N <= 0");
			b.Add(loopIf, "EXIT LOOP");
			IfSubblock branch = b.If(ProgramBuilder.End(loop.GetNextComponentToScan()), "SUM == 1");
			b.Assign(branch, "SUM", "-1");
			ElseIfSubblock elseIf = (ElseIfSubblock)b.Add(branch, "ELSE IF");
			elseIf.Expression = "SUM == 6 || SUM == 7";
			b.Assign(b.Assign(elseIf, "SUM", "SUM + 1000"), "STR0", "\"abc\"");
			b.Assign(b.Add(elseIf, "ELSE"), "SUM", "-2");
			// The END statement after END IF stops the run, so the assignment SUM = 0 never runs.
			b.Assign(b.Add(ProgramBuilder.End(branch), "END"), "SUM", "0");

			// The FOR adds 1, 2 and 3 to SUM, giving 6, and exits at N = 4; SUM * 100 is commented
			// out. The LOOP counts N down through 3, 2, 1 and 0, then exits. SUM == 6 takes the
			// ELSE IF branch, which sets SUM to 1006 and STR0 to "abc".
			b.Run();
			Assert.Equal(1006, b.Number("SUM"));
			Assert.Equal(0, b.Number("N"));
			Assert.Equal("\"abc\"", ProgramBuilder.Value(b.Sequence, "STR0").ToString());
		}

		[Fact]
		public void Errors_ReachOnErrorOrEndTheRunInAbend()
		{
			ProgramBuilder b = new ProgramBuilder();
			b.Numeric("CAUGHT", 0);
			b.Numeric("DONE", 0);
			ProgramComponent[] block = b.Block(b.Root);
			b.Assign(block[0], "DONE", "UNKNOWN");
			b.Assign(block[1], "CAUGHT", "@ERROR");
			b.Assign(block[2], "DONE", "DONE + 1");
			// The last sibling of the BLOCK line is END BLOCK, so this mismatched assignment sits
			// outside the block, where no ON ERROR catches it.
			AssignLine bad = b.Assign(ProgramBuilder.End(block[0]), "DONE", "\"text\"");

			// Inside the block, UNKNOWN sends control to ON ERROR, which stores the
			// undefined-symbol id, and FINALLY then sets DONE to 1. The later mismatch is not
			// caught, so the run abends with that error's id and the sequence records the failing
			// line as ErrorComponent.
			ProgramAbendException abend = Assert.Throws<ProgramAbendException>(() => b.Run());
			Assert.Equal(AssignTypeMismatchException.Id, abend.NlsMessage.Id);
			Assert.Same(bad, ((IProgramSequence)b.Sequence).ErrorComponent);
			Assert.Equal(UndefinedSymbolException.Id, b.Number("CAUGHT"));
			Assert.Equal(1, b.Number("DONE"));
			Assert.Equal(AssignTypeMismatchException.Id, b.Number("@ERROR"));
		}

		[Fact]
		public void Debug_StopsAtBreakPointStepsAndCallsBack()
		{
			ProgramBuilder b = new ProgramBuilder();
			b.Numeric("X", 0);
			AssignLine first = b.Assign(b.Root, "X", "X + 1");
			AssignLine second = b.Assign(first, "X", "X * 10");
			AssignLine third = b.Assign(second, "X", "X + 5");
			second.BreakPointOn = true;
			List<string> before = new List<string>();
			List<string> after = new List<string>();
			b.Sequence.OnPreExecution = (comp, pool) => before.Add(comp.GetLineInfo() == null ? null : comp.GetLineInfo()[0].LineString);
			b.Sequence.OnPostExecution = (comp, pool) => after.Add(pool.QueryObject("X") == null ? null : ((Variable)pool.QueryObject("X")).TypedValue.ToString());

			b.Sequence.DebugMode = true;
			// In debug mode, Continue stops before the breakpoint line and throws
			// ProgramAbortedException; X is 1 from the first line, and IR points at the line where
			// it stopped.
			Assert.Throws<ProgramAbortedException>(() => ((IProgramSequence)b.Sequence).Continue());
			Assert.Same(second, b.Sequence.IR);
			Assert.Equal(1, b.Number("X"));
			((IProgramSequence)b.Sequence).Step();
			Assert.Equal(10, b.Number("X"));
			Assert.Same(third, b.Sequence.IR);
			Assert.Equal("X = X * 10", before[before.Count - 1]);
			Assert.Equal("10", after[after.Count - 1]);

			// An abort requested from the pre-execution callback still lets the third line run, so
			// X reaches 15 before Continue throws; once the callback is removed, the run finishes
			// and IR becomes null.
			b.Sequence.OnPreExecution = (comp, pool) => b.Sequence.Abort(false);
			Assert.Throws<ProgramAbortedException>(() => b.Sequence.Continue());
			Assert.Equal(15, b.Number("X"));
			b.Sequence.OnPreExecution = null;
			b.Sequence.Continue();
			Assert.Null(b.Sequence.IR);
		}

		[Fact]
		public void Clipboard_CutCopyPasteAndCommentOut()
		{
			ProgramBuilder b = new ProgramBuilder();
			b.Numeric("X", 0);
			IfSubblock ifLine = b.If(b.Root, "X < 5");
			AssignLine inc = b.Assign(ifLine, "X", "X + 1");
			AssignLine tail = b.Assign(ProgramBuilder.End(ifLine), "X", "X * 2");

			b.Sequence.ComponentSelectionMode = ComponentSelectionMode.BlockWise;
			// BlockWise selection of the IF line takes the whole IF, counted as four components,
			// and it can be removed as one.
			b.Sequence.SelectComponent(ifLine);
			Assert.Equal(4, b.Sequence.SelectedComponentCount);
			Assert.True(b.Sequence.IsSelectedComponentRemovable());
			b.Sequence.CopySelectedComponent();
			b.Sequence.ComponentSelectionMode = ComponentSelectionMode.ComponentWise;
			b.Sequence.SelectComponent(tail);
			b.Sequence.PasteComponent(false);
			Assert.Equal(new[] { "Local Variables Definition", "BLOCK", "  IF X < 5", "    X = X + 1", "  END IF", "  X = X * 2",
				"  IF X < 5", "    X = X + 1", "  END IF", "END BLOCK" }, b.Listing());

			b.Sequence.SelectComponent(inc);
			Assert.True(b.Sequence.IsSelectedComponentDuplicatable());
			// X = X + 1 is cut from the first IF and pasted at the root line, which makes it the
			// first statement of the block.
			b.Sequence.CutSelectedComponent();
			b.Sequence.SelectComponent(b.Root);
			b.Sequence.PasteComponent(false);
			b.Sequence.SelectComponent(tail);
			b.Sequence.CommentOutSelectedComponent();
			// X starts again at 0 on every run. With tail commented out, X becomes 0 + 1 = 1, the
			// first IF is now empty, and the pasted IF makes 2. With tail back, 1 * 2 = 2 and the
			// pasted IF makes 3.
			b.RunAndAssert("X", 2);
			b.Sequence.UncommentSelectedComponent();
			b.RunAndAssert("X", 3);
			Assert.Equal("  X = X + 1", b.Listing()[2]);

			// disposing a sequence discards the clipboard for every sequence
			b.Sequence.CopySelectedComponent();
			b.Sequence.Dispose();
			Assert.True(new ProgramBuilder().Sequence.IsClipBoardEmpty());
			ProgramBuilder other = new ProgramBuilder();
			other.Sequence.SelectComponent(other.Assign(other.Root, "X", "1"));
			other.Sequence.CopySelectedComponent();
			// Disposing b a second time leaves the copy made in other on the clipboard.
			b.Sequence.Dispose();
			Assert.False(other.Sequence.IsClipBoardEmpty());
		}

		[Fact]
		public void ExportImport_RoundTripsTheSampleProgram()
		{
			ProgramSequence sample;
			using (StreamReader reader = new StreamReader(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.xml")))
			{
				sample = (ProgramSequence)ModuleLibrary.Load(typeof(ProgramSequence), reader);
			}
			Example.Program.SetupProviders(sample);
			ProgramSequence copy = new ProgramSequence();
			Example.Program.SetupProviders(copy);
			// Export turns the program into a ProgramProcedure and Import rebuilds it in a fresh
			// sequence; the listings match, commented-out lines included.
			copy.Import(sample.Export());
			Assert.Equal(ProgramBuilder.Listing(sample), ProgramBuilder.Listing(copy));
			Assert.Contains("  //SUM = 0", ProgramBuilder.Listing(copy));

			((IProgramSequence)copy).Run();
			string[] values = Array.ConvertAll(new[] { "I", "SUM", "COUNT", "CAUGHT", "DONE", "STR0", "MOD0", "VECT0", "@ERROR" },
				name => ProgramBuilder.Value(copy, name).ToString());
			Assert.Equal(new[] { "4", "6", "4", "101", "1", "\"medium\"", "<channel>", "[0, 0.5, 1]", "101" }, values);
		}

		[Fact]
		public void SaveLoad_ThroughTheModuleLibrary()
		{
			ProgramBuilder b = new ProgramBuilder();
			b.Numeric("X", 1);
			ProgramComponent[] block = b.Block(b.Root);
			// FOR X = X TO 4, with the body X = X, sits inside the BLOCK line. X = 100 after END
			// BLOCK is commented out, and a MEASURE statement follows it.
			b.Assign(b.For(block[0], "X", "X", "4", "1"), "X", "X");
			AssignLine hundred = b.Assign(ProgramBuilder.End(block[0]), "X", "100");
			hundred.CommentOutOn = true;
			b.Add(hundred, "MEASURE");
			StringWriter saved = new StringWriter();
			ModuleLibrary.Save(b.Sequence, saved);
			Assert.True(b.Sequence.HasProperty(ModuleProperties.UserSetting));

			ProgramSequence loaded = (ProgramSequence)ModuleLibrary.Load(typeof(ProgramSequence), new StringReader(saved.ToString()));
			Example.Program.SetupProviders(loaded);
			Assert.Equal(b.Listing(), ProgramBuilder.Listing(loaded));
			// The root BLOCK line of the loaded sequence sees the built-in @ERROR and the local X.
			Assert.Equal(new[] { "@ERROR", "X" }, ((ProgramComponent)loaded.Begin.GetNextComponentToScan().NextSibling).QueryVariables());
			((IProgramSequence)loaded).Run();
			Assert.Equal("5", ProgramBuilder.Value(loaded, "X").ToString());
		}

		[Fact]
		public void Plugin_IsOfferedRunExportedListedAndDisposed()
		{
			ProgramBuilder b = new ProgramBuilder();
			b.Numeric("HITS", 0);
			// The MEASURE plug-in is wrapped in a socket provider inside a group, and the socket
			// it creates is inserted at the BLOCK line by hand, the same steps ProgramBuilder.Add
			// takes.
			IDefaultProgramComponentProviderGroup group = new DefaultProgramComponentProviderGroup(
				new PluginSocketProvider[] { new PluginSocketProvider(new MeasurePluginProvider()) }, "Measurement", "Plugin");
			IProgramComponentProvider provider = group.GetProviderList()[0];
			ProgramComponent[] block = b.Block(b.Root);
			ProgramComponent socket = (ProgramComponent)provider.CreateProgramComponent();
			b.Sequence.InitializeComponent(socket);
			b.Sequence.ClearComponentSelection();
			b.Sequence.SelectComponent(block[0]);
			b.Sequence.InsertComponent(socket);
			Assert.Equal("    MEASURE HITS", b.Listing()[3]);
			b.Add(socket, "MEASURE");
			// The socket and the offered MEASURE statement each add 1 to HITS, so 0 + 2 = 2.
			b.RunAndAssert("HITS", 2);

			MeasurePlugin failing = (MeasurePlugin)((PluginSocket)socket).Plugin;
			failing.VariableName = "NOWHERE";
			b.Assign(block[1], "HITS", "@ERROR");
			// A plug-in that names an undefined variable is caught like any other statement, and
			// ON ERROR stores the undefined-symbol id.
			b.RunAndAssert("HITS", UndefinedSymbolException.Id);

			ProgramSequence copy = new ProgramSequence();
			Example.Program.SetupProviders(copy);
			copy.Import(b.Sequence.Export());
			Assert.Equal(b.Listing(), ProgramBuilder.Listing(copy));
			ModuleBinding[] bindings = copy.PluginBindings;
			Assert.Equal(2, bindings.Length);
			copy.Dispose();
			// The copy has one binding for each plug-in statement, and disposing the copy disposes
			// the modules bound to them.
			Assert.True(((FunctionModule)bindings[1].FunctionModule).IsDisposed());
		}

		[Fact]
		public void NameQueries_ListLocalsBuiltinsAndTheHostScope()
		{
			ProgramBuilder b = new ProgramBuilder();
			b.Numeric("X", 0);
			IdentifiableScriptObjectPool external = new IdentifiableScriptObjectPool();
			external.Add(new Constant("PI", new NumericType(3.14)));
			external.Add(new HostFunction("MAX"));
			b.Sequence.SetGetExternalScriptObjectPoolCallBack(() => external);
			AssignLine line = b.Assign(b.Root, "X", "PI * 2");

			// Variable names come from the locals, the built-in @ERROR and the host pool that the
			// callback returns; MAX is the only function, and the run computes PI * 2 = 6.28.
			Assert.Equal(new[] { "@ERROR", "PI", "X" }, line.QueryVariables());
			Assert.Equal(new[] { "MAX" }, line.QueryFunctions());
			b.RunAndAssert("X", 6.28);
		}

		private class HostFunction : IdentifiableScriptObject, IFunction
		{
			public HostFunction(string label) : base(label)
			{
			}
		}
	}
}
