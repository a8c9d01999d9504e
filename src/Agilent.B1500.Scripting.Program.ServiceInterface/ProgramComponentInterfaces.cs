namespace Agilent.B1500.Scripting.Program.ServiceInterface
{
	/// <summary>
	/// A component of a program, as the user interface sees it.
	/// </summary>
	public interface IProgramComponent
	{
		/// <summary>
		/// The next component in the order of the listing.
		/// </summary>
		IProgramComponent GetNextComponentToScan();

		/// <summary>
		/// True when the component has lines to show.
		/// </summary>
		bool IsVisible();

		/// <summary>
		/// The lines that show the component.
		/// </summary>
		LineInfo[] GetLineInfo();
	}

	public interface ILineComponent : IProgramComponent { }
	public interface IBlockComponentBase : IProgramComponent { }
	public interface IBlockComponent : IBlockComponentBase { }
	public interface ISubblockComponent : IBlockComponentBase { }

	public interface IAssignLine : ILineComponent { }
	public interface ICommentLine : ILineComponent { }
	public interface IErrorLine : ILineComponent { }
	public interface IEndLine : ILineComponent { }
	public interface IExitForLine : ILineComponent { }
	public interface IExitLoopLine : ILineComponent { }
	public interface IPluginSocket : ILineComponent { }

	public interface ITryBlock : IBlockComponent { }
	public interface ITrySubblock : ISubblockComponent { }
	public interface IOnErrorSubblock : ISubblockComponent { }
	public interface IFinallySubblock : ISubblockComponent { }
	public interface IEndTrySubblock : ISubblockComponent { }

	public interface IIfBlock : IBlockComponent { }
	public interface IIfSubblock : ISubblockComponent { }
	public interface IElseIfSubblock : ISubblockComponent { }
	public interface IElseSubblock : ISubblockComponent { }
	public interface IEndIfSubblock : ISubblockComponent { }

	public interface ILoopBlock : IBlockComponent { }
	public interface ILoopSubblock : ISubblockComponent { }
	public interface IEndLoopSubblock : ISubblockComponent { }

	public interface IForBlock : IBlockComponent { }
	public interface IForSubblock : ISubblockComponent { }
	public interface INextSubblock : ISubblockComponent { }

	public interface ILocalVariablesDefinitionSubblock : ISubblockComponent { }

	/// <summary>
	/// Definition of a local variable of the program.
	/// </summary>
	public interface ILocalVariableDefinition
	{
		/// <summary>
		/// The variable name; a new name must be a user label unique in the program.
		/// </summary>
		string Name { get; set; }
	}

	public interface INumericVariableDefinition : ILocalVariableDefinition { }
	public interface IStringVariableDefinition : ILocalVariableDefinition { }
	public interface IChannelVariableDefinition : ILocalVariableDefinition { }
	public interface IVectorDataVariableDefinition : ILocalVariableDefinition { }
}
