using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Agilent.B1500.Transport
{
	/// <summary>
	/// A named value of an instruction, a variable definition or plug-in data.
	/// </summary>
	[Serializable]
	public class Parameter
	{
		private readonly string name;
		private readonly object val;

		public Parameter(string name, object val)
		{
			this.name = name;
			this.val = val;
		}

		public string Name
		{
			get { return name; }
		}

		public void GetValue(ref string value)
		{
			value = (string)val;
		}

		public void GetValue(ref double value)
		{
			value = (double)val;
		}
	}

	/// <summary>
	/// Holds the parameters added with AddProperty.
	/// </summary>
	[Serializable]
	public abstract class ParameterHolder
	{
		private readonly List<Parameter> properties = new List<Parameter>();

		public ReadOnlyCollection<Parameter> Properties
		{
			get { return properties.AsReadOnly(); }
		}

		public void AddProperty(string name, int index, string value)
		{
			properties.Add(new Parameter(name, value));
		}

		public void AddProperty(string name, int index, double value)
		{
			properties.Add(new Parameter(name, value));
		}
	}

	/// <summary>
	/// A plug-in's own settings, carried opaque through the program.
	/// </summary>
	[Serializable]
	public class PluginData : ParameterHolder
	{
	}

	/// <summary>
	/// Definition of a variable: its name, type, description and properties.
	/// </summary>
	[Serializable]
	public class ParameterDefinition : ParameterHolder
	{
		private readonly string name;
		private readonly string type;
		private string description;

		public ParameterDefinition(string name, string type)
		{
			this.name = name;
			this.type = type;
			this.description = string.Empty;
		}

		public string Name
		{
			get { return name; }
		}

		public string Type
		{
			get { return type; }
		}

		public string Description
		{
			get { return description; }
			set { description = value; }
		}
	}

	[Serializable]
	public class ProgramInstructionReadOnlyCollection : ReadOnlyCollection<ProgramInstruction>
	{
		public ProgramInstructionReadOnlyCollection(IList<ProgramInstruction> list) : base(list)
		{
		}
	}

	/// <summary>
	/// One program component: its type, provider keyword, comment-out mark, properties,
	/// variable definitions, plug-in data and child instructions.
	/// </summary>
	[Serializable]
	public class ProgramInstruction : ParameterHolder
	{
		private readonly string type;
		private string subtype;
		private bool commentOut;
		private PluginData pluginData;
		private readonly List<ProgramInstruction> instructions = new List<ProgramInstruction>();
		private readonly List<ParameterDefinition> variables = new List<ParameterDefinition>();

		public ProgramInstruction(string type)
		{
			this.type = type;
			this.subtype = string.Empty;
		}

		public string Type
		{
			get { return type; }
		}

		/// <summary>
		/// The keyword of the provider that creates the component; empty for mandatory subblocks.
		/// </summary>
		public string Subtype
		{
			get { return subtype; }
			set { subtype = value; }
		}

		public bool CommentOut
		{
			get { return commentOut; }
			set { commentOut = value; }
		}

		public PluginData PluginData
		{
			get { return pluginData; }
			set { pluginData = value; }
		}

		public ProgramInstructionReadOnlyCollection Instructions
		{
			get { return new ProgramInstructionReadOnlyCollection(instructions); }
		}

		public void AddInstruction(ProgramInstruction instruction)
		{
			instructions.Add(instruction);
		}

		public ReadOnlyCollection<ParameterDefinition> Variables
		{
			get { return variables.AsReadOnly(); }
		}

		public void AddVariableDefinition(ParameterDefinition definition)
		{
			variables.Add(definition);
		}
	}

	/// <summary>
	/// An exported program: its root instruction.
	/// </summary>
	[Serializable]
	public class ProgramProcedure
	{
		private readonly List<ProgramInstruction> instructions = new List<ProgramInstruction>();

		public ProgramInstructionReadOnlyCollection Instructions
		{
			get { return new ProgramInstructionReadOnlyCollection(instructions); }
		}

		public void AddInstruction(ProgramInstruction instruction)
		{
			instructions.Add(instruction);
		}
	}
}
