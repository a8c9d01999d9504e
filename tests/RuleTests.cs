/*
 * xUnit tests of the rules beneath the jobs. They cover which statements a line is offered, how
 * provider keywords are escaped, how FOR handles odd ranges and steps, and how errors reach ON
 * ERROR or escape it. They also cover how expressions parse and type-check, which labels an
 * assignment accepts, when a paste is refused or turned into a comment, how import treats an
 * unknown keyword, and how an abort reaches a plug-in.
 */
using System;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.Transport;
using Xunit;

namespace Agilent.B1500.Scripting.Program.Tests
{
	/// <summary>
	/// The rules, branches and error paths that the jobs rest on.
	/// </summary>
	public class RuleTests
	{
		private static string[] Offered(ProgramBuilder b, ProgramComponent at)
		{
			return ProgramBuilder.Names(((IProgramSequence)b.Sequence).GetProviderCandidates(at));
		}

		[Fact]
		public void Subblocks_AreOfferedOnlyWhereTheCodeAllowsThem()
		{
			ProgramBuilder b = new ProgramBuilder();
			IfSubblock ifLine = b.If(b.Root, "1");
			// ELSE is offered at an IF line only while the IF has no ELSE; ELSE IF stays offered
			// at the IF line but is not offered after ELSE.
			Assert.Contains("ELSE", Offered(b, ifLine));
			ProgramComponent elseLine = b.Add(ifLine, "ELSE");
			Assert.DoesNotContain("ELSE", Offered(b, ifLine));
			Assert.Contains("ELSE IF", Offered(b, ifLine));
			Assert.DoesNotContain("ELSE IF", Offered(b, elseLine));

			ProgramComponent tryLine = ((TryBlock)b.Add(ProgramBuilder.End(ifLine), "BLOCK")).FirstChild;
			ProgramComponent finallyLine = b.Add(tryLine, "FINALLY");
			// Once FINALLY exists it is no longer offered. Once ON ERROR exists it is offered
			// neither at the BLOCK line nor after FINALLY.
			Assert.Contains("ON ERROR", Offered(b, tryLine));
			Assert.DoesNotContain("FINALLY", Offered(b, tryLine));
			b.Add(tryLine, "ON ERROR");
			Assert.DoesNotContain("ON ERROR", Offered(b, tryLine));
			Assert.DoesNotContain("ON ERROR", Offered(b, finallyLine));

			// The assignment sits in an IF inside a LOOP body, so EXIT LOOP is offered there even
			// though the IF is nearer; EXIT FOR needs an enclosing FOR.
			ProgramComponent inLoop = b.Assign(b.If(b.Add(ProgramBuilder.End(tryLine), "LOOP").GetNextComponentToScan(), "1"), "_VAR", "1");
			Assert.Contains("EXIT LOOP", Offered(b, inLoop));
			Assert.DoesNotContain("EXIT FOR", Offered(b, inLoop));
			ProgramComponent inFor = b.Assign(b.For(b.Root, "_VAR", "1", "2", "1"), "_VAR", "1");
			Assert.Contains("EXIT FOR", Offered(b, inFor));
			Assert.DoesNotContain("EXIT LOOP", Offered(b, inFor));
			Assert.DoesNotContain("EXIT LOOP", Offered(b, b.Root));
			// The local variables line takes no insertions: its candidates are null rather than an
			// empty set.
			Assert.Null(((IProgramSequence)b.Sequence).GetProviderCandidates(b.Locals));
		}

		[Fact]
		public void ProviderKeywords_EscapeColonAndBackslash()
		{
			string keyword = ProgramComponentProvider.CombineProviderKeyword(@"a:b\c", "X:Y");
			// A backslash escapes each colon and backslash in both parts, and a bare colon joins
			// the two parts; the getters split the keyword there and undo the escapes.
			Assert.Equal(@"a\:b\\c:X\:Y", keyword);
			Assert.Equal(@"a:b\c", ProgramComponentProvider.GetKeywordPrefix(keyword));
			Assert.Equal("X:Y", ProgramComponentProvider.GetKeywordBody(keyword));
			Assert.Equal("ASSIGN", ProgramComponentProvider.GetKeywordBody(ProgramComponentProvider.CombineProviderKeyword("", "ASSIGN")));
		}

		[Theory]
		[InlineData("5", "1", "-2", 9, 1)]
		[InlineData("5", "1", "1", 0, 5)]
		[InlineData("1", "3", "0", 9, 1)]
		public void For_StepsDownSkipsAnEmptyRangeAndRepeatsOnAZeroStep(string from, string to, string step, double sum, double last)
		{
			ProgramBuilder b = new ProgramBuilder();
			b.Numeric("I", 0);
			b.Numeric("SUM", 0);
			ForSubblock forLine = b.For(b.Root, "I", from, to, step);
			IfSubblock guard = b.If(forLine, "SUM >= 9");
			b.Add(guard, "EXIT FOR");
			b.Assign(ProgramBuilder.End(guard), "SUM", "SUM + I");
			b.RunAndAssert("SUM", sum);
			Assert.Equal(last, b.Number("I"));
		}

		[Theory]
		[InlineData("NOPE > 1", UndefinedSymbolException.Id)]
		[InlineData("1 +", ExpressionSyntaxException.Id)]
		[InlineData("\"text\"", AssignTypeMismatchException.Id)]
		[InlineData("1 / 0", InvalidValueIsUsedInFlowControlStatementException.Id)]
		public void ConditionErrors_ReachOnErrorWithTheirOwnId(string condition, int id)
		{
			ProgramBuilder b = new ProgramBuilder();
			b.Numeric("CAUGHT", 0);
			ProgramComponent[] block = b.Block(b.Root);
			// Each failing condition is caught by ON ERROR with its own id, and 1 / 0 reports an
			// invalid value in flow control.
			b.If(block[0], condition);
			b.Assign(block[1], "CAUGHT", "@ERROR");
			b.RunAndAssert("CAUGHT", id);
		}

		[Fact]
		public void For_InvalidStepAndNonNumericCounterAreErrors()
		{
			ProgramBuilder b = new ProgramBuilder();
			b.Numeric("CAUGHT", 0);
			b.Locals.Add(b.Locals.CreateStringVariableDefinition());
			ProgramComponent[] block = b.Block(b.Root);
			ForSubblock forLine = b.For(block[0], "CAUGHT", "1", "3", "1 / 0");
			b.Assign(block[1], "CAUGHT", "@ERROR");
			b.RunAndAssert("CAUGHT", InvalidValueIsUsedInFlowControlStatementException.Id);
			forLine.Variable = "STR0";
			b.RunAndAssert("CAUGHT", AssignTypeMismatchException.Id);
		}

		[Fact]
		public void Errors_PropagateOutOfNestedBlocksAndOutOfOnError()
		{
			ProgramBuilder b = new ProgramBuilder();
			b.Numeric("TRACE", 0);
			ProgramComponent[] outer = b.Block(b.Root);
			ProgramComponent[] inner = b.Block(outer[0]);
			b.Assign(inner[0], "TRACE", "TRACE + 1 + UNKNOWN");
			b.Assign(inner[1], "TRACE", "TRACE + 10 + UNKNOWN");
			b.Assign(inner[2], "TRACE", "TRACE + 100");
			b.Assign(ProgramBuilder.End(inner[0]), "TRACE", "TRACE + 1000");
			b.Assign(outer[1], "TRACE", "TRACE + 10000");
			b.Assign(outer[2], "TRACE", "TRACE + 100000");
			// The inner try and the inner ON ERROR both fail, and the inner FINALLY adds 100. The
			// error then leaves the inner block, skipping +1000. The outer ON ERROR adds 10000 and
			// the outer FINALLY adds 100000, for 110100.
			b.RunAndAssert("TRACE", 110100);

			// ERROR now runs first in the outer ON ERROR, and FINALLY still runs. TRACE starts
			// again from 0 and ends at 100 + 100000 = 100100, and @ERROR keeps the
			// undefined-symbol id.
			b.Add(outer[1], "ERROR");
			ProgramAbendException abend = Assert.Throws<ProgramAbendException>(() => b.Run());
			Assert.Equal(ForcedErrorException.Id, abend.NlsMessage.Id);
			Assert.Equal(100100, b.Number("TRACE"));
			Assert.Equal(UndefinedSymbolException.Id, b.Number("@ERROR"));
		}

		[Fact]
		public void End_InsideABlockRunsItsFinallyAndStops()
		{
			ProgramBuilder b = new ProgramBuilder();
			b.Numeric("TRACE", 0);
			ProgramComponent[] block = b.Block(b.Root);
			// END is the first statement of the try part, so FINALLY adds 10 while the +1 after
			// END and the +100 after END BLOCK never run.
			b.Assign(b.Add(block[0], "END"), "TRACE", "TRACE + 1");
			b.Assign(block[2], "TRACE", "TRACE + 10");
			b.Assign(ProgramBuilder.End(block[0]), "TRACE", "TRACE + 100");
			b.RunAndAssert("TRACE", 10);
		}

		[Fact]
		public void Expressions_FollowPrecedenceAndTypes()
		{
			IdentifiableScriptObjectPool scope = new IdentifiableScriptObjectPool();
			scope.Add(new Variable("X", new NumericType(2)));
			scope.Add(new Variable("S", new StringType("abc")));
			Func<string, string> eval = text => new ExpressionParser().Parse(text, scope).DoTypedEvaluation().ToString();

			// * binds tighter than +, and subtraction groups from the left. Relations bind before
			// equality, so (1 < 2) == 1, and && binds before ||. ! binds before +, and string
			// equality is case-sensitive.
			Assert.Equal("7", eval("1 + X * 3"));
			Assert.Equal("9", eval("(1 + X) * 3"));
			Assert.Equal("-5", eval("2 - 3 - 4"));
			Assert.Equal("0.5", eval("X / 4"));
			Assert.Equal("6", eval("-X * -3"));
			Assert.Equal("1", eval("1 < X == 1"));
			Assert.Equal("0", eval("0 || 1 && 0"));
			Assert.Equal("2", eval("!0 + 1"));
			Assert.Equal("1", eval("1e-3 * 1000 >= 1"));
			Assert.Equal("1", eval("S == \"abc\" && S != \"ABC\""));
			Assert.Equal(typeof(StringType), new ExpressionParser().Parse("S", scope).GetTypedEvaluationType());

			// Mixing types fails when the type is requested, while ordering strings fails only at
			// evaluation. Unknown names and malformed or empty text fail inside Parse.
			Assert.Throws<AssignTypeMismatchException>(() => new ExpressionParser().Parse("S + 1", scope).GetTypedEvaluationType());
			Assert.Throws<AssignTypeMismatchException>(() => new ExpressionParser().Parse("S < \"b\"", scope).DoTypedEvaluation());
			Assert.Throws<UndefinedSymbolException>(() => new ExpressionParser().Parse("Y + 1", scope));
			foreach (string malformed in new[] { "", "(1", "1 2", "1 $", "* 2", "\"open" })
			{
				Assert.Throws<ExpressionSyntaxException>(() => new ExpressionParser().Parse(malformed, scope));
			}
		}

		[Fact]
		public void Assign_ChecksLabelsAndTargetsOnlyVariables()
		{
			AssignLine line = new AssignLine();
			// @ERROR and a label that starts with an underscore are accepted as targets; a leading
			// digit or a bare @ is rejected, and the last good value is kept.
			line.Variable = "@ERROR";
			line.Variable = "_x1";
			Assert.Throws<InvalidLabelAsUserDefinedObjectException>(() => line.Variable = "9A");
			Assert.Throws<InvalidLabelAsUserDefinedObjectException>(() => line.Variable = "@");
			Assert.Equal("_x1", line.Variable);
			Assert.Throws<InvalidLabelAsUserDefinedObjectException>(() => new NumericVariableDefinition().Name = "@ERROR");

			ProgramBuilder b = new ProgramBuilder();
			b.Numeric("X", 0);
			IdentifiableScriptObjectPool external = new IdentifiableScriptObjectPool();
			external.Add(new Constant("PI", new NumericType(3)));
			b.Sequence.SetGetExternalScriptObjectPoolCallBack(() => external);
			AssignLine toConstant = b.Assign(b.Root, "PI", "1");
			b.Assign(toConstant, "X", "\"text\"").CommentOutOn = true;
			// PI is a host constant, so assigning to it gives the undefined-symbol id; the
			// commented-out mismatch does not run.
			Assert.Equal(UndefinedSymbolException.Id, Assert.Throws<ProgramAbendException>(() => b.Run()).NlsMessage.Id);
			// a line that failed in the last run and is commented out now is passed by the next run
			toConstant.CommentOutOn = true;
			b.Assign(toConstant, "X", "\"text\"").CommentOutOn = false;
			Assert.Equal(AssignTypeMismatchException.Id, Assert.Throws<ProgramAbendException>(() => b.Run()).NlsMessage.Id);
		}

		[Fact]
		public void Paste_FailsOrTurnsWhatCannotStandThereIntoAComment()
		{
			ProgramBuilder b = new ProgramBuilder();
			IfSubblock ifLine = b.If(b.Root, "1");
			ProgramComponent elseLine = b.Add(ifLine, "ELSE");
			AssignLine line = b.Assign(ProgramBuilder.End(ifLine), "_VAR", "1");

			b.Sequence.ClearComponentSelection();
			b.Sequence.SelectComponent(ifLine);
			Assert.False(b.Sequence.IsSelectedComponentRemovable());
			b.Sequence.SelectComponent(elseLine);
			Assert.True(b.Sequence.IsSelectedComponentRemovable());
			b.Sequence.CopySelectedComponent();
			b.Sequence.SelectComponent(line);
			// An ELSE cannot follow an ordinary line, so a plain paste throws; paste(true) inserts
			// it as a ! comment line right after the selected line.
			Assert.Throws<PasteFailedException>(() => b.Sequence.PasteComponent(false));
			string[] before = b.Listing();
			b.Sequence.PasteComponent(true);
			Assert.Equal(before.Length + 1, b.Listing().Length);
			Assert.Equal("  !ELSE", b.Listing()[before.Length - 1]);

			b.Sequence.SelectComponent(b.Locals);
			// The local variables line cannot be removed but can be copied; pasted elsewhere, it
			// becomes a ! comment line too.
			Assert.False(b.Sequence.IsSelectedComponentRemovable());
			b.Sequence.CopySelectedComponent();
			b.Sequence.SelectComponent(line);
			Assert.Throws<PasteFailedException>(() => b.Sequence.PasteComponent(false));
			b.Sequence.PasteComponent(true);
			Assert.Contains("  !Local Variables Definition", b.Listing());

			b.Sequence.ComponentSelectionMode = ComponentSelectionMode.BlockWise;
			b.Sequence.SelectComponent(b.Root);
			Assert.False(b.Sequence.IsSelectedComponentRemovable());
		}

		[Fact]
		public void Import_OfAnUnknownKeywordFailsAndCanBeTakenAsAComment()
		{
			ProgramBuilder b = new ProgramBuilder();
			b.Assign(b.Root, "_VAR", "1");
			ProgramProcedure procedure = b.Sequence.Export();
			procedure.Instructions[0].Instructions[1].Instructions[0].Subtype = "Vendor:SWEEP";

			ProgramSequence target = new ProgramSequence();
			Example.Program.SetupProviders(target);
			UnknownProgramComponentImportedException e = Assert.Throws<UnknownProgramComponentImportedException>(() => target.Import(procedure));
			// The exception exposes the keyword and its prefix; a provider built from that keyword
			// keeps it and shows the given text after !.
			Assert.Equal("Vendor", e.KeywordPrefix);

			ProgramComponentProvider unknown = target.CreateUnknownProgramComponentProvider(e.Keyword, "was SWEEP");
			Assert.Equal("Vendor:SWEEP", unknown.Keyword);
			Assert.Equal("!was SWEEP", unknown.CreateProgramComponent().GetLineInfo()[0].LineString);
		}

		[Fact]
		public void Abort_OfARunningPluginEndsTheRunAsAborted()
		{
			ProgramBuilder b = new ProgramBuilder();
			b.Numeric("HITS", 0);
			ProgramComponent socket = b.Add(b.Root, "MEASURE");
			socket.BreakPointOn = true;
			b.Sequence.DebugMode = true;
			Assert.Throws<ProgramAbortedException>(() => b.Sequence.Continue());
			// Abort(true), given while the run is stopped at the breakpoint, reaches the plug-in
			// on the next Continue, which throws with PluginAbortedException inside and leaves
			// HITS at 0; a further Continue runs MEASURE and sets HITS to 1.
			b.Sequence.Abort(true);
			ProgramAbortedException aborted = Assert.Throws<ProgramAbortedException>(() => b.Sequence.Continue());
			Assert.IsType<PluginAbortedException>(aborted.InnerException);
			Assert.Equal(0, b.Number("HITS"));
			b.Sequence.Continue();
			Assert.Equal(1, b.Number("HITS"));
		}
	}
}
