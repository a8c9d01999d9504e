using System;
using System.Text.RegularExpressions;

namespace Agilent.B1500.Scripting
{
	/// <summary>
	/// A script object known by its label.
	/// </summary>
	public abstract class IdentifiableScriptObject : MarshalByRefObject
	{
		private static readonly Regex userLabel = new Regex(@"\A[A-Za-z_][A-Za-z0-9_]*\z");
		private static readonly Regex systemLabel = new Regex(@"\A@?[A-Za-z_][A-Za-z0-9_]*\z");

		private readonly string label;

		protected IdentifiableScriptObject(string label)
		{
			this.label = label;
		}

		public string Label
		{
			get { return label; }
		}

		/// <summary>
		/// Accepts a system label such as @ERROR, and every user label.
		/// </summary>
		public static void AssertLabelAsSystemDefinedObject(string label)
		{
			if (label == null || !systemLabel.IsMatch(label))
			{
				throw new InvalidLabelAsSystemDefinedObjectException(label);
			}
		}

		/// <summary>
		/// Accepts a letter or '_' followed by letters, digits or '_'.
		/// </summary>
		public static void AssertLabelAsUserDefinedObject(string label)
		{
			if (label == null || !userLabel.IsMatch(label))
			{
				throw new InvalidLabelAsUserDefinedObjectException(label);
			}
		}
	}

	/// <summary>
	/// A named, typed value that ASSIGN may change.
	/// </summary>
	public class Variable : IdentifiableScriptObject
	{
		private ScriptDataType typedValue;

		public Variable(string label, ScriptDataType initValue) : base(label)
		{
			this.typedValue = initValue;
		}

		public ScriptDataType TypedValue
		{
			get { return typedValue; }
			set { typedValue = value; }
		}

		public Type GetTypedEvaluationType()
		{
			return typedValue.GetType();
		}

		/// <summary>
		/// Refuses a value of another type than the variable's.
		/// </summary>
		public void TryAssign(Type type)
		{
			if (type != GetTypedEvaluationType())
			{
				throw new AssignTypeMismatchException();
			}
		}

		public void Assign(ScriptDataType value)
		{
			TryAssign(value.GetType());
			typedValue = value;
		}
	}

	/// <summary>
	/// A named value that expressions read and ASSIGN cannot target.
	/// </summary>
	public class Constant : IdentifiableScriptObject
	{
		private readonly ScriptDataType typedValue;

		public Constant(string label, ScriptDataType value) : base(label)
		{
			this.typedValue = value;
		}

		public ScriptDataType TypedValue
		{
			get { return typedValue; }
		}
	}

	/// <summary>
	/// The kind of script object that QueryFunctions lists.
	/// </summary>
	public interface IFunction
	{
	}
}
