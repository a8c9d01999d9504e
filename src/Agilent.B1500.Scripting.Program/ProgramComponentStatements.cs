/*
 * Central table of the display text for program lines. Entries containing {0} to {3} are composite
 * format strings to be filled by string.Format, as NextSubblock does with the loop variable. Each
 * value is a private constant exposed through a read-only static property.
 */
using System;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// Summary description for ProgramComponentStatements.
	/// </summary>
	public class ProgramComponentStatements
	{
		private const string localVariablesDefinitionStatement = "Local Variables Definition";
		/// <summary>
		/// Together with ON ERROR, FINALLY and END BLOCK, this labels the lines of the try-style
		/// block structure.
		/// </summary>
		private const string tryStatement = "BLOCK";
		private const string onErrorStatement = "ON ERROR";
		private const string finallyStatement = "FINALLY";
		private const string endTryStatement = "END BLOCK";

		/// <summary>
		/// One argument, the condition; for example, x &gt; 0 gives "IF x &gt; 0".
		/// </summary>
		private const string ifStatement = "IF {0}";
		private const string elseIfStatement = "ELSE IF {0}";
		private const string elseStatement = "ELSE";
		private const string endIfStatement = "END IF";

		private const string loopStatement = "LOOP";
		private const string endLoopStatement = "END LOOP";
		private const string exitLoopStatement = "EXIT LOOP";
		/// <summary>
		/// Takes four arguments in order: variable, start, end and step. For example, i, 1, 10, 1
		/// gives "FOR i = 1 TO 10 STEP 1".
		/// </summary>
		private const string forStatement = "FOR {0} = {1} TO {2} STEP {3}";
		/// <summary>
		/// The single argument is the loop variable of the matching FOR line, giving "NEXT i" for
		/// i.
		/// </summary>
		private const string nextStatement = "NEXT {0}";
		private const string exitForStatement = "EXIT FOR";

		/// <summary>
		/// Takes the target and then the value; for example, a and 2 give "a = 2".
		/// </summary>
		private const string assignStatement = "{0} = {1}";

		private const string commentStatement = "!";
		private const string commentoutStatement = "//";
		private const string commentMore = "....";
		private const string errorStatement = "ERROR";
		private const string endStatement = "END";

		public static String LocalVariablesDefinitionStatement
		{
			get
			{
				return localVariablesDefinitionStatement;
			}
		}
		public static String TryStatement
		{
			get
			{
				return tryStatement;
			}
		}
		public static String OnErrorStatement
		{
			get
			{
				return onErrorStatement;
			}
		}
		public static String FinallyStatement
		{
			get
			{
				return finallyStatement;
			}
		}
		public static String EndTryStatement
		{
			get
			{
				return endTryStatement;
			}
		}
		public static String IfStatement
		{
			get
			{
				return ifStatement;
			}
		}
		public static String ElseIfStatement
		{
			get
			{
				return elseIfStatement;
			}
		}
		public static String ElseStatement
		{
			get
			{
				return elseStatement;
			}
		}
		public static String EndIfStatement
		{
			get
			{
				return endIfStatement;
			}
		}
		public static String LoopStatement
		{
			get
			{
				return loopStatement;
			}
		}
		public static String EndLoopStatement
		{
			get
			{
				return endLoopStatement;
			}
		}
		public static String ExitLoopStatement
		{
			get
			{
				return exitLoopStatement;
			}
		}
		public static String ForStatement
		{
			get
			{
				return forStatement;
			}
		}
		public static String NextStatement
		{
			get
			{
				return nextStatement;
			}
		}
		public static String ExitForStatement
		{
			get
			{
				return exitForStatement;
			}
		}
		public static String AssignStatement
		{
			get
			{
				return assignStatement;
			}
		}
		public static String CommentStatement
		{
			get
			{
				return commentStatement;
			}
		}
		public static String CommentoutStatement
		{
			get
			{
				return commentoutStatement;
			}
		}
		public static String CommentMore
		{
			get
			{
				return commentMore;
			}
		}
		public static String ErrorStatement
		{
			get
			{
				return errorStatement;
			}
		}
		public static String EndStatement
		{
			get
			{
				return endStatement;
			}
		}
	}
}
