using System;

namespace Agilent.B1500.Scripting.Program.ServiceInterface
{
	/// <summary>
	/// One line of the listing: its text, indent, break point mark and comment-out mark.
	/// </summary>
	[Serializable]
	public class LineInfo
	{
		private readonly string lineString;
		private readonly int indent;
		private readonly bool breakPointVisible;
		private readonly bool commentOut;

		/// <summary>
		/// The three-argument form always builds a line that is not commented out.
		/// </summary>
		public LineInfo(string lineString, int indent, bool breakPointVisible) : this(lineString, indent, breakPointVisible, false)
		{
		}

		public LineInfo(string lineString, int indent, bool breakPointVisible, bool commentOut)
		{
			// All fields are readonly, so a LineInfo cannot change after construction and
			// GetLineInfo callers get a fresh one each time.
			this.lineString = lineString;
			this.indent = indent;
			this.breakPointVisible = breakPointVisible;
			this.commentOut = commentOut;
		}

		public string LineString
		{
			get { return lineString; }
		}

		public int Indent
		{
			get { return indent; }
		}

		public bool BreakPointVisible
		{
			get { return breakPointVisible; }
		}

		public bool CommentOut
		{
			get { return commentOut; }
		}
	}

	/// <summary>
	/// How SelectComponent selects.
	/// </summary>
	public enum ComponentSelectionMode
	{
		/// <summary>One component at a time.</summary>
		ComponentWise = 0,
		/// <summary>A run of sibling components with their blocks.</summary>
		BlockWise = 1
	}

	/// <summary>
	/// How a vector variable's initial values are given.
	/// </summary>
	public enum InitialValueType
	{
		FromTo = 0,
		FromStep = 1
	}
}
