/*
 * Fixed positions 1 to 14 for the built-in providers, grouped as the block-with-error-handling
 * structure, conditionals, loops, then single-line components. OnErrorSubblockProvider's
 * parameterless constructor takes its value from here. The class is internal, so only this
 * assembly can read these values.
 */
namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// Summary description for ProviderOrder.
	/// </summary>
	internal class ProviderOrder
	{
		/// <summary>
		/// Positions 1 to 3 follow the order in which BLOCK, ON ERROR and FINALLY appear.
		/// </summary>
		private const int tryBlockProviderOrder = 1;
		private const int onErrorSubblockProviderOrder = 2;
		private const int finallySubblockProviderOrder = 3;

		/// <summary>
		/// Positions 4 to 6 follow the IF, ELSE IF, ELSE sequence.
		/// </summary>
		private const int ifBlockProviderOrder = 4;
		private const int elseIfSubblockProviderOrder = 5;
		private const int elseSubblockProviderOrder = 6;

		private const int loopBlockProviderOrder = 7;
		private const int exitLoopLineProviderOrder = 8;

		private const int forBlockProviderOrder = 9;
		private const int exitForProviderOrder = 10;

		private const int assignLineProviderOrder = 11;
		private const int commentLineProviderOrder = 12;
		/// <summary>
		/// End comes before Error here (13, 14), while ProviderNames lists them the other way
		/// round.
		/// </summary>
		private const int endLineProviderOrder = 13;
		private const int errorLineProviderOrder = 14;

		public static int TryBlockProviderOrder
		{
			get
			{
				return tryBlockProviderOrder;
			}
		}

		public static int OnErrorSubblockProviderOrder
		{
			get
			{
				return onErrorSubblockProviderOrder;
			}
		}

		public static int FinallySubblockProviderOrder
		{
			get
			{
				return finallySubblockProviderOrder;
			}
		}

		public static int IfBlockProviderOrder
		{
			get
			{
				return ifBlockProviderOrder;
			}
		}

		public static int ElseIfSubblockProviderOrder
		{
			get
			{
				return elseIfSubblockProviderOrder;
			}
		}

		public static int ElseSubblockProviderOrder
		{
			get
			{
				return elseSubblockProviderOrder;
			}
		}

		public static int LoopBlockProviderOrder
		{
			get
			{
				return loopBlockProviderOrder;
			}
		}

		public static int ExitLoopLineProviderOrder
		{
			get
			{
				return exitLoopLineProviderOrder;
			}
		}

		public static int ForBlockProviderOrder
		{
			get
			{
				return forBlockProviderOrder;
			}
		}

		public static int ExitForProviderOrder
		{
			get
			{
				return exitForProviderOrder;
			}
		}

		public static int AssignLineProviderOrder
		{
			get
			{
				return assignLineProviderOrder;
			}
		}

		public static int CommentLineProviderOrder
		{
			get
			{
				return commentLineProviderOrder;
			}
		}

		public static int EndLineProviderOrder
		{
			get
			{
				return endLineProviderOrder;
			}
		}

		public static int ErrorLineProviderOrder
		{
			get
			{
				return errorLineProviderOrder;
			}
		}
	}
}
