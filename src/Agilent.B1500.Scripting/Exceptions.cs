using System;
using Agilent.B1500.Nls;

namespace Agilent.B1500.Scripting
{
	// Each error has its own message id; a run writes the id into @ERROR.

	/// <summary>
	/// A name that no scope holds.
	/// </summary>
	[Serializable]
	public class UndefinedSymbolException : NlsException
	{
		public const int Id = 101;

		public UndefinedSymbolException(string symbol) : base(new NlsMessage(Id, "Undefined symbol: " + symbol))
		{
		}
	}

	/// <summary>
	/// An operator or assignment on a value of the wrong type.
	/// </summary>
	[Serializable]
	public class AssignTypeMismatchException : NlsException
	{
		public const int Id = 102;

		public AssignTypeMismatchException() : base(new NlsMessage(Id, "Type mismatch"))
		{
		}
	}

	/// <summary>
	/// An expression text that does not parse.
	/// </summary>
	[Serializable]
	public class ExpressionSyntaxException : NlsException
	{
		public const int Id = 103;

		public ExpressionSyntaxException(string expression) : base(new NlsMessage(Id, "Syntax error in expression: " + expression))
		{
		}
	}

	/// <summary>
	/// A flow control statement met a value that is not a finite number.
	/// </summary>
	[Serializable]
	public class InvalidValueIsUsedInFlowControlStatementException : NlsException
	{
		public const int Id = 104;

		public InvalidValueIsUsedInFlowControlStatementException() : base(new NlsMessage(Id, "Invalid value is used in a flow control statement"))
		{
		}
	}

	[Serializable]
	public class InvalidLabelAsSystemDefinedObjectException : NlsException
	{
		public const int Id = 105;

		public InvalidLabelAsSystemDefinedObjectException(string label) : this(new NlsMessage(Id, "Invalid label: " + label))
		{
		}

		protected InvalidLabelAsSystemDefinedObjectException(NlsMessage message) : base(message)
		{
		}
	}

	[Serializable]
	public class InvalidLabelAsUserDefinedObjectException : InvalidLabelAsSystemDefinedObjectException
	{
		public new const int Id = 106;

		public InvalidLabelAsUserDefinedObjectException(string label) : base(new NlsMessage(Id, "Invalid name: " + label))
		{
		}
	}

	[Serializable]
	public class VariableNameDuplicatedException : NlsException
	{
		public const int Id = 107;

		public VariableNameDuplicatedException() : base(new NlsMessage(Id, "The variable name is already used"))
		{
		}
	}

	/// <summary>
	/// Raised by the ERROR statement.
	/// </summary>
	[Serializable]
	public class ForcedErrorException : NlsException
	{
		public const int Id = 108;

		public ForcedErrorException() : base(new NlsMessage(Id, "ERROR statement"))
		{
		}
	}

	[Serializable]
	public class PasteFailedException : NlsException
	{
		public const int Id = 109;

		public PasteFailedException() : base(new NlsMessage(Id, "The component cannot be pasted here"))
		{
		}
	}

	[Serializable]
	public class UnknownProgramComponentImportedException : NlsException
	{
		public const int Id = 110;
		private readonly string keywordPrefix;
		private readonly string keyword;

		public UnknownProgramComponentImportedException(string keywordPrefix, string keyword)
			: base(new NlsMessage(Id, "Unknown program component: " + keyword))
		{
			this.keywordPrefix = keywordPrefix;
			this.keyword = keyword;
		}

		public string KeywordPrefix
		{
			get { return keywordPrefix; }
		}

		public string Keyword
		{
			get { return keyword; }
		}
	}

	/// <summary>
	/// An error that no ON ERROR handled ended the run.
	/// </summary>
	[Serializable]
	public class ProgramAbendException : NlsException
	{
		public ProgramAbendException(NlsException cause) : base(cause.NlsMessage, cause)
		{
		}
	}

	[Serializable]
	public class ProgramAbortedException : NlsException
	{
		public const int Id = 111;

		public ProgramAbortedException() : this(null)
		{
		}

		public ProgramAbortedException(Exception innerException) : base(new NlsMessage(Id, "The program was aborted"), innerException)
		{
		}
	}

	/// <summary>
	/// A plug-in's run failed; the plug-in's error is the InnerException.
	/// </summary>
	[Serializable]
	public class PluginAbendException : NlsException
	{
		public const int Id = 112;

		public PluginAbendException(Exception innerException) : base(new NlsMessage(Id, "The plug-in failed: " + innerException.Message), innerException)
		{
		}
	}

	[Serializable]
	public class PluginAbortedException : NlsException
	{
		public const int Id = 113;

		public PluginAbortedException() : base(new NlsMessage(Id, "The plug-in was aborted"))
		{
		}
	}
}
