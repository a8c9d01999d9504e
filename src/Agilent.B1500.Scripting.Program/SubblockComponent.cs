// $Header:$
using Agilent.B1500.Transport;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// This class represents the subblock program component. This class represents
	/// mandatory and optional subblocks.
	/// </summary>
	public abstract class SubblockComponent :
		BlockComponentBase,
		ISubblockComponent
	{
		/// <summary>
		/// Gets the subblock type.
		/// </summary>
		public abstract SubblockType SubblockType
		{
			get;
		}

		/// <summary> Initializes the private data of this instance.
		/// </summary>
		public SubblockComponent()
		{
		}

		/// <summary> Copy constructor
		/// </summary>
		/// <param name="source"> ProgramComponent object to be copied</param>
		protected SubblockComponent(SubblockComponent source) : base(source)
		{
		}

		/// <summary>
		/// Count the number of indents to display texts.
		/// </summary>
		public override int GetIndentToDisplay()
		{
			// Climb to the nearest visible ancestor; hidden ancestors add no indent. Every parent
			// must be a BlockComponentBase or the cast throws.
			BlockComponentBase current = this;
			BlockComponentBase indentSource = null;
			while (current.Parent != null)
			{
				current = (BlockComponentBase)current.Parent;
				if (current.IsVisible())
				{
					indentSource = current;
					break;
				}
			}
			if (indentSource != null)
			{
				// current is the visible ancestor found above. For example, an ancestor at indent
				// 2 gives 3.
				return current.GetIndentToDisplay() + 1;
			}
			// With no visible ancestor the subblock starts at the left margin.
			return 0;
		}

		/// <summary>
		/// Insert the component in order to develop the program by a user.
		/// </summary>
		/// <param name="newComp">The component which the user want to insert.</param>
		public override void Insert(ProgramComponent newComp)
		{
			// Blocks and lines are placed inside this subblock; any other component, such as
			// another subblock, is placed beside it.
			if (newComp is BlockComponent || newComp is LineComponent)
			{
				this.InsertChild(newComp);
			}
			else
			{
				this.InsertSibling(newComp);
			}
		}

		/// <summary>
		/// Gets the flag whether the instance can be displayed on the SMU - Service.
		/// </summary>
		/// <returns>When true, then the instance is visible on the SMU - Service.
		/// Otherwise, false.</returns>
		public override bool IsVisible()
		{
			return true;
		}

		/// <summary>
		/// Gets the flag whether this subblock is mandatory or not.
		/// </summary>
		/// <returns>When returns true, this subblock is a mandatory one.</returns>
		public bool IsMandatory()
		{
			// Mandatory and MandatoryExclusive are mandatory; OptionalExclusive, as used by Else,
			// is not.
			return SubblockType == SubblockType.Mandatory
				|| SubblockType == SubblockType.MandatoryExclusive;
		}

		/// <summary>
		/// Gets the flag whether this subblock is exclusive or not.
		/// </summary>
		/// <returns>When returns true, the other subblocks cannot appear together.</returns>
		public bool IsExclusive()
		{
			// MandatoryExclusive and OptionalExclusive are exclusive, so Mandatory is the only
			// type here that is mandatory but not exclusive.
			return SubblockType == SubblockType.MandatoryExclusive
				|| SubblockType == SubblockType.OptionalExclusive;
		}

		/// <summary>
		/// Resets the execution state of the required/optional or required/exclusive subblocks.
		/// Called just before entering into subblocks in order to return to the original state.
		/// </summary>
		public virtual void ResetSubblockExecutionState()
		{
			// do nothing
		}
	}
}
