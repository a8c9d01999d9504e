using System;
using System.Collections.Generic;

namespace Agilent.B1500.DataModels
{
	/// <summary>
	/// A measured or computed double value.
	/// </summary>
	public interface IQualifiedDouble
	{
		double Value { get; }
	}

	/// <summary>
	/// Settable double value; saved with the program as XML.
	/// </summary>
	[Serializable]
	public abstract class QualifiedDouble : IQualifiedDouble
	{
		private double val;

		protected QualifiedDouble(double initValue)
		{
			this.val = initValue;
		}

		public double Value
		{
			get { return val; }
			set { val = value; }
		}

		/// <summary>
		/// A value is valid when it is a finite number.
		/// </summary>
		public static bool IsValid(IQualifiedDouble qd)
		{
			return !double.IsNaN(qd.Value) && !double.IsInfinity(qd.Value);
		}
	}

	[Serializable]
	public class FullScaleQualifiedDouble : QualifiedDouble
	{
		public FullScaleQualifiedDouble() : this(0)
		{
		}

		public FullScaleQualifiedDouble(double initValue) : base(initValue)
		{
		}
	}

	[Serializable]
	public class IntegralQualifiedDouble : QualifiedDouble
	{
		public IntegralQualifiedDouble() : this(0)
		{
		}

		public IntegralQualifiedDouble(double initValue) : base(initValue)
		{
		}
	}

	/// <summary>
	/// The values of one vector.
	/// </summary>
	[Serializable]
	public class QualifiedDoubleCollection : List<IQualifiedDouble>
	{
	}

	/// <summary>
	/// Vectors measured together.
	/// </summary>
	[Serializable]
	public class QualifiedDoubleVectorCollection : List<QualifiedDoubleCollection>
	{
		public QualifiedDoubleVectorCollection(int capacity) : base(capacity)
		{
		}
	}

	/// <summary>
	/// Describes a datum by its name; two descriptors with the same name are equal.
	/// </summary>
	[Serializable]
	public class DatumDescriptor
	{
		private readonly string name;

		public DatumDescriptor(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}

		public override bool Equals(object obj)
		{
			DatumDescriptor opponent = obj as DatumDescriptor;
			return opponent != null && opponent.name == name;
		}

		public override int GetHashCode()
		{
			return name == null ? 0 : name.GetHashCode();
		}
	}

	[Serializable]
	public class DatumDescriptorSet : List<DatumDescriptor>
	{
	}
}
