using System;
using System.Globalization;
using Agilent.B1500.DataModels;

namespace Agilent.B1500.Scripting
{
	/// <summary>
	/// A typed value of the script language.
	/// </summary>
	[Serializable]
	public abstract class ScriptDataType
	{
		private readonly object obj;

		protected ScriptDataType(object obj)
		{
			this.obj = obj;
		}

		/// <summary>
		/// The value the type holds.
		/// </summary>
		public object Obj
		{
			get { return obj; }
		}
	}

	/// <summary>
	/// A number.
	/// </summary>
	[Serializable]
	public class NumericType : ScriptDataType
	{
		public NumericType(double value) : this(new FullScaleQualifiedDouble(value))
		{
		}

		public NumericType(IQualifiedDouble value) : base(value)
		{
		}

		private double Value
		{
			get { return ((IQualifiedDouble)Obj).Value; }
		}

		/// <summary>
		/// True when the value is a finite number.
		/// </summary>
		public bool Valid
		{
			get { return QualifiedDouble.IsValid((IQualifiedDouble)Obj); }
		}

		/// <summary>
		/// True when the value is not zero.
		/// </summary>
		public bool LogicalValue
		{
			get { return Value != 0; }
		}

		public ScriptDataType Add(ScriptDataType other)
		{
			NumericType num = other as NumericType;
			if (num == null)
			{
				throw new AssignTypeMismatchException();
			}
			return new NumericType(Value + num.Value);
		}

		public int CompareTo(NumericType other)
		{
			return Value.CompareTo(other.Value);
		}

		public override string ToString()
		{
			return Value.ToString("R", CultureInfo.InvariantCulture);
		}
	}

	/// <summary>
	/// A text.
	/// </summary>
	[Serializable]
	public class StringType : ScriptDataType
	{
		public StringType(string value) : base(value)
		{
		}

		public override string ToString()
		{
			return "\"" + Obj + "\"";
		}
	}

	/// <summary>
	/// Vectors of numbers.
	/// </summary>
	[Serializable]
	public class VectorDataType : ScriptDataType
	{
		public VectorDataType(QualifiedDoubleVectorCollection values) : this(values, false, false)
		{
		}

		/// <summary>
		/// The flags are the caller's way of handing the values over; the values are held as given.
		/// </summary>
		public VectorDataType(QualifiedDoubleVectorCollection values, bool shareValues, bool copyValues) : base(values)
		{
		}

		/// <summary>
		/// Throws when a vector of <paramref name="size"/> values in <paramref name="groups"/> groups cannot be made.
		/// </summary>
		public static void AssertVectorSize(int size, int groups)
		{
			if (size < 1 || groups < 1)
			{
				throw new ArgumentOutOfRangeException("size", "a vector must hold at least one value");
			}
		}

		public override string ToString()
		{
			string[] vectors = new string[((QualifiedDoubleVectorCollection)Obj).Count];
			for (int i = 0; i < vectors.Length; i++)
			{
				QualifiedDoubleCollection vector = ((QualifiedDoubleVectorCollection)Obj)[i];
				vectors[i] = "[" + string.Join(", ", vector.ConvertAll(qd => qd.Value.ToString("R", CultureInfo.InvariantCulture)).ToArray()) + "]";
			}
			return string.Join(" ", vectors);
		}
	}

	/// <summary>
	/// A channel: the descriptor of a measurement module.
	/// </summary>
	[Serializable]
	public class DescriptorType : ScriptDataType
	{
		public DescriptorType() : base(string.Empty)
		{
		}

		public override string ToString()
		{
			return "<channel>";
		}
	}
}
