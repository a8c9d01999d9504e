/*
 * Defines a numeric local variable whose value is a FullScaleQualifiedDouble that starts at 0. At
 * run time it becomes a Variable of NumericType under the definition's name. Import and export
 * first handle the base definition's data and then add a single property keyed "Value".
 */
using System;
using Agilent.B1500.Transport;
using Agilent.B1500.DataModels;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
	/// <summary>
	/// Summary description for NumericVariableDefinition.
	/// </summary>
	public class NumericVariableDefinition : LocalVariableDefinition, INumericVariableDefinition
	{
		private FullScaleQualifiedDouble val;

		public NumericVariableDefinition()
			: this(null, null)
		{
			this.val = new FullScaleQualifiedDouble(0);
		}

		public NumericVariableDefinition(CheckNameUniquenessCallBack local,
			CheckNameUniquenessCallBack global)
			:base(local, global)
		{
			this.val = new FullScaleQualifiedDouble(0);
		}

		protected NumericVariableDefinition(NumericVariableDefinition source)
			:base(source)
		{
			this.val = source.val;
		}

		public override object Clone()
		{
			return new NumericVariableDefinition(this);
		}

		public FullScaleQualifiedDouble Value
		{
			get
			{
				return this.val;
			}
			set
			{
				this.val = value;
			}
		}

		public override IdentifiableScriptObject CreateIdentifiableScriptObject()
		{
			return new Variable(Name, new NumericType(val));
		}

		protected override string getDefaultNamePrefix()
		{
			return defaultNumericNamePrefix;
		}

		public override string VariableType
		{
			get
			{
				return TransportKeywords.Type;
			}
		}

		/// <summary>
		/// Base data is imported first. Then each property named "Value" overwrites the stored
		/// number, so if several are present the last one wins. If none is present, the current
		/// value is kept.
		/// </summary>
		public override void Import(ParameterDefinition data)
		{
			double value;

			base.Import(data);

			foreach(Parameter p in data.Properties)
			{
				if(p.Name == TransportKeywords.Val)
				{
					// Because value is reset to 0 before each read, a read that leaves the ref
					// argument untouched stores 0.
					value = 0;
					p.GetValue(ref value);
					this.val.Value = value;
				}
			}
		}

		public override ParameterDefinition Export()
		{
			ParameterDefinition ret = base.Export();

			// Written after the base properties, under the "Value" keyword that Import looks for.
			ret.AddProperty(TransportKeywords.Val, 0, this.val.Value);

			return ret;
		}
		
		internal class TransportKeywords
		{
			private const string type = "Numeric";
			private const string val = "Value";

			public static string Type
			{
				get
				{
					return type;
				}
			}

			public static string Val
			{
				get
				{
					return val;
				}
			}
		}
	}
}
