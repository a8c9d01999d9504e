/*
 * Display names for the built-in component providers, plus the category they share. Several names
 * repeat the statement text in ProgramComponentStatements; for example, OnErrorSubblockProvider
 * returns "ON ERROR" as its Name, the same text its subblock displays. Each name is a private
 * constant exposed through a read-only static property.
 */
namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// Summary description for ProviderNames.
	/// </summary>
	public class ProviderNames
	{
		/// <summary>
		/// Category name for the built-in providers. ProgramComponentProviderSet treats any two
		/// sets with the same category as equal.
		/// </summary>
		private const string builtInProviderCategory = "Program Component";

		/// <summary>
		/// The try-block provider is named BLOCK, matching the statement text of that line.
		/// </summary>
		private const string tryBlockProviderName = "BLOCK";
		private const string onErrorSubblockProviderName = "ON ERROR";
		private const string finallySubblockProviderName = "FINALLY";

		private const string ifBlockProviderName = "IF";
		private const string elseIfSubblockProviderName = "ELSE IF";
		private const string elseSubblockProviderName = "ELSE";

		private const string loopBlockProviderName = "LOOP";
		/// <summary>
		/// Exit lines get their own names, separate from the LOOP and FOR block names.
		/// </summary>
		private const string exitLoopLineProviderName = "EXIT LOOP";

		private const string forBlockProviderName = "FOR";
		private const string exitForLineProviderName = "EXIT FOR";

		/// <summary>
		/// Names for the single-line components: assignment, comment, error and end.
		/// </summary>
		private const string assignLineProviderName = "ASSIGN";
		private const string commentLineProviderName = "COMMENT";
		private const string errorLineProviderName = "ERROR";
		private const string endLineProviderName = "END";

		public static string BuiltInProviderCategory
		{
			get
			{
				return builtInProviderCategory;
			}
		}

		public static string TryBlockProviderName
		{
			get
			{
				return tryBlockProviderName;
			}
		}

		public static string OnErrorSubblockProviderName
		{
			get
			{
				return onErrorSubblockProviderName;
			}
		}

		public static string FinallySubblockProviderName
		{
			get
			{
				return finallySubblockProviderName;
			}
		}

		public static string IfBlockProviderName
		{
			get
			{
				return ifBlockProviderName;
			}
		}

		public static string ElseIfSubblockProviderName
		{
			get
			{
				return elseIfSubblockProviderName;
			}
		}

		public static string ElseSubblockProviderName
		{
			get
			{
				return elseSubblockProviderName;
			}
		}

		public static string LoopBlockProviderName
		{
			get
			{
				return loopBlockProviderName;
			}
		}

		public static string ExitLoopLineProviderName
		{
			get
			{
				return exitLoopLineProviderName;
			}
		}

		public static string ForBlockProviderName
		{
			get
			{
				return forBlockProviderName;
			}
		}

		public static string ExitForLineProviderName
		{
			get
			{
				return exitForLineProviderName;
			}
		}

		public static string AssignLineProviderName
		{
			get
			{
				return assignLineProviderName;
			}
		}

		public static string CommentLineProviderName
		{
			get
			{
				return commentLineProviderName;
			}
		}

		public static string ErrorLineProviderName
		{
			get
			{
				return errorLineProviderName;
			}
		}

		public static string EndLineProviderName
		{
			get
			{
				return endLineProviderName;
			}
		}
	}
}
