// $Header:$
using System;
using Agilent.B1500.DataModels;
using Agilent.B1500.Nls;
using Agilent.B1500.Scripting;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// This line component can hold any free text for commenting.
	/// </summary>
	public class CommentLine :
		LineComponent,
		ICommentLine
	{
		private string comment;

		/// <summary> Initializes the private data of this instance.
		/// </summary>
		public CommentLine()
		{
			// Starts empty rather than null, so GetLineInfo can split it at once.
			comment = string.Empty;
		}

		/// <summary> Copy constructor
		/// </summary>
		/// <param name="source"> ProgramComponent object to be copied</param>
		protected CommentLine(CommentLine source) : base(source)
		{
			comment = source.comment;
		}

		/// <summary>
		/// <para>Copies this instance as a new independent instance.
		/// There is no shared object by calling this method.</para>
		/// </summary>
		/// <returns>The copy of this instance.</returns>
		public override object Clone()
		{
			return new CommentLine(this);
		}

		/// <summary>
		/// Obtains the texts to be displayed on each lines of SMU - Developer.
		/// </summary>
		public override LineInfo[] GetLineInfo()
		{
			// Only the first line is displayed; CommentMore is appended when more lines follow. An
			// empty comment still splits into one empty element, so lines[0] exists. The setter
			// accepts null, and a null Comment makes Split throw here.
			String [] lines = Comment.Split('\n');
			LineInfo [] lineInfoArray = new LineInfo [1];
			string text = ProgramComponentStatements.CommentStatement + lines[0];
			if (lines.Length > 1)
			{
				text += ProgramComponentStatements.CommentMore;
			}
			// The third argument carries the breakpoint flag in the other lines; a comment line
			// always passes false and gives no comment-out flag.
			lineInfoArray[0] = new LineInfo(
				text,
				GetIndentToDisplay(),
				false);
			return lineInfoArray;
		}

		/// <summary>
		/// Gets the flag whether the instance can be displayed on the SMU - Service.
		/// </summary>
		/// <returns>When true, the instance is visible on the SMU - Service.
		/// Otherwise, false.</returns>
		public override bool IsVisible()
		{
			return true;
		}

		/// <summary>
		/// Performs the intended functionality of this instance.
		/// </summary>
		/// <param name="pool">Contains references to scripting objects used in the execution.</param>
		protected override void run(IdentifiableScriptObjectPool pool)
		{
			// A comment line has nothing to execute, and IsExecutable reports false to match.
			return;
		}

		/// <summary>
		/// Gets flag whether the instance is executable or not.
		/// </summary>
		/// <returns>When true, the instance has the method run and can be executed.
		/// Otherwise, false.</returns>
		public override bool IsExecutable()
		{
			return false;
		}

		/// <summary>
		/// Gets comment string in this line.
		/// Sets comment string in this line.
		/// </summary>
		public string Comment
		{
			get { return comment; }
			set { comment = value; }
		}

		/// <summary>
		/// Gets the component type.
		/// </summary>
		public override string ComponentType
		{
			get { return TransportKeywords.Type; }
		}

		/// <summary>
		/// Obtains the field values from the data.
		/// </summary>
		/// <param name="data">A transport object which is created by the instance from itself.</param>
		public override void Import(ProgramInstruction data)
		{
			// Properties are matched by name, and any with another name are ignored. If none
			// matches, comment keeps its current value.
			foreach (Parameter param in data.Properties)
			{
				if (param.Name == TransportKeywords.Comment)
				{
					param.GetValue(ref comment);
				}
			}
		}
		/// <summary>
		/// Creates the transport object from the field values.
		/// </summary>
		/// <returns>A transport object which can travel through Remoting boundary.</returns>
		public override ProgramInstruction Export()
		{
			ProgramInstruction retVal = new ProgramInstruction(ComponentType);
			// Written under the Comment keyword; Import matches on that name alone.
			retVal.AddProperty(TransportKeywords.Comment, 0, comment);
			return retVal;
		}

		/// <summary>
		/// Transport keyword nested class
		/// </summary>
		public class TransportKeywords
		{
			/// <summary>
			/// This text names the component type in transport objects, so changing it changes what
			/// Export produces.
			/// </summary>
			private const string type = "CommentLine";
			private const string comment = "Comment";
			public static string Type
			{
				get { return type; }
			}
			public static string Comment
			{
				get { return comment; }
			}
		}
	}
}
