/*
 * Defines a vector variable for scripts and builds its runtime value. It stores an element count
 * and one of two fill modes. FromTo spreads Count values evenly from a start to an end; FromStep
 * begins at a value and adds a fixed step for Count elements. CreateIdentifiableScriptObject
 * generates those values into a VectorDataType, while CreateDefinedScriptObject yields a single
 * zero-valued placeholder. Import and Export exchange the count, the mode and all four bound
 * values through ParameterDefinition properties, whichever mode is active.
 */
using System;
using System.Linq;

using Agilent.B1500.DataModels;
using Agilent.B1500.Transport;
using Agilent.B1500.Nls;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program

{
    /// <summary>
    /// プログラムがスクリプトに与える行列変数の定義です。
    /// </summary>
    public class VectorDataVariableDefinition : LocalVariableDefinition, IVectorDataVariableDefinition
    {
        /// <summary>
        /// Element count. It is cast to int when the vector is built, so any fractional part is
        /// dropped.
        /// </summary>
        private IntegralQualifiedDouble count;

        /// <summary>
        /// Chooses which pair of fields below CreateIdentifiableScriptObject uses; the other pair
        /// is kept and still exported.
        /// </summary>
        private InitialValueType type;
        /// <summary>
        /// Start and end values for FromTo mode.
        /// </summary>
        private FullScaleQualifiedDouble fromToFromValue;
        private FullScaleQualifiedDouble fromToToValue;

        /// <summary>
        /// Start value and increment for FromStep mode.
        /// </summary>
        private FullScaleQualifiedDouble fromStepFromValue;
        private FullScaleQualifiedDouble fromStepStepValue;

        public VectorDataVariableDefinition() : this(null, null)
        {
            // The defaults are one element, FromTo mode and all bounds zero, which yields a
            // one-element vector holding 0.
            this.count = new IntegralQualifiedDouble(1);
            this.type = InitialValueType.FromTo;
            this.fromToFromValue = new FullScaleQualifiedDouble(0);
            this.fromToToValue   = new FullScaleQualifiedDouble(0);
            this.fromStepFromValue = new FullScaleQualifiedDouble(0);
            this.fromStepStepValue = new FullScaleQualifiedDouble(0);
        }

        public VectorDataVariableDefinition(CheckNameUniquenessCallBack local, CheckNameUniquenessCallBack global) : base(local, global)
        {
            this.count = new IntegralQualifiedDouble(1);
            this.type = InitialValueType.FromTo;
            this.fromToFromValue = new FullScaleQualifiedDouble(0);
            this.fromToToValue = new FullScaleQualifiedDouble(0);
            this.fromStepFromValue = new FullScaleQualifiedDouble(0);
            this.fromStepStepValue = new FullScaleQualifiedDouble(0);
        }

        /// <summary>
        /// Used by Clone; all six fields are assigned from the source.
        /// </summary>
        protected VectorDataVariableDefinition(VectorDataVariableDefinition source) : base(source) 
        {
            this.count = source.count;
            this.type = source.type;
            this.fromToFromValue = source.fromToFromValue;
            this.fromToToValue = source.FromToToValue;

            this.fromStepFromValue = source.fromStepFromValue;
            this.fromStepStepValue = source.fromStepStepValue;
        }

        public override object Clone()
        {
            return new VectorDataVariableDefinition(this);
        }

        /// <summary>
        /// 行列データの大きさ
        /// </summary>
        public IntegralQualifiedDouble Count
        {
            set
            {
                // A zero count raises ArgumentException; VectorDataType.AssertVectorSize checks
                // further size limits on the truncated integer.
                if (value.Value == 0) throw new ArgumentException("Count property must be larger than 1");
                VectorDataType.AssertVectorSize((int)value.Value, 1);

                this.count = value;
            }
            get
            {
                return this.count;
            }
        }

        public InitialValueType Type
        {
            set { this.type = value; }
            get { return this.type; }
        }

        public FullScaleQualifiedDouble FromToFromValue
        {
            set { this.fromToFromValue = value; }
            get { return this.fromToFromValue; }
        }

        public FullScaleQualifiedDouble FromToToValue
        {
            set { this.fromToToValue = value; }
            get { return this.fromToToValue; }
        }

        public FullScaleQualifiedDouble FromStepFromValue
        {
            set { this.fromStepFromValue = value; }
            get { return this.fromStepFromValue; }
        }

        public FullScaleQualifiedDouble FromStepStepValue
        {
            set { this.fromStepStepValue = value; }
            get { return this.fromStepStepValue; }
        }

        /// <summary>
        /// Generates Count values in the chosen mode into one collection, wraps it in a
        /// VectorDataType, and names the Variable after this definition.
        /// </summary>
        public override IdentifiableScriptObject CreateIdentifiableScriptObject()
        {
            // 配列要素数
            int vectorCount = (int)(this.count.Value);

            QualifiedDoubleVectorCollection qdvc = new QualifiedDoubleVectorCollection(vectorCount);

            QualifiedDoubleCollection values = new QualifiedDoubleCollection();

            if (this.type == InitialValueType.FromTo)
            {
                // FromTo divides the span into Count-1 gaps. Example: Count 5, From 0, To 1 gives
                // a step of 0.25, so the loop emits 0, 0.25, 0.5 and 0.75 and then appends 1. With
                // Count 1 the step is not finite, but the loop runs zero times and the vector
                // holds only To.
                double step = (this.fromToToValue.Value - this.fromToFromValue.Value) / (this.count.Value - 1);
                double from = this.fromToFromValue.Value;
                for (int vectorIndex = 0; vectorIndex < vectorCount - 1; vectorIndex++)
                {
                    values.Add(new FullScaleQualifiedDouble(from + step * vectorIndex));
                }
                // The last element is the To value itself rather than from + step*(Count-1), so
                // rounding cannot move the end point.
                values.Add(new FullScaleQualifiedDouble(this.fromToToValue.Value));
            }
            else
            {
                // FromStep yields Count elements, starting at From and adding Step each time.
                // Example: Count 3, From 1, Step 0.5 gives 1, 1.5 and 2.
                double step = this.fromStepStepValue.Value;
                double from = this.fromStepFromValue.Value;
                for (int vectorIndex = 0; vectorIndex < vectorCount; vectorIndex++)
                {
                    values.Add(new FullScaleQualifiedDouble(from + step * vectorIndex));
                }
            }
            // All generated values go in as one collection.
            qdvc.Add(values);

            //値を格納
            VectorDataType vector = new VectorDataType(qdvc, false, true);

            return new Variable(this.Name, vector);
        }

        /// <summary>
        /// Produces a placeholder variable with the same name that holds one zero element,
        /// regardless of Count and mode.
        /// </summary>
        public override IdentifiableScriptObject CreateDefinedScriptObject()
        {
            // 同時測定グループ数 = 1
            QualifiedDoubleVectorCollection qdvc = new QualifiedDoubleVectorCollection(1);

            // 同時測定グループ内の繰り返し指示大きさ = 1
            QualifiedDoubleCollection values = new QualifiedDoubleCollection();
            values.Add(new FullScaleQualifiedDouble(0));

            qdvc.Add(values);

            VectorDataType vector = new VectorDataType(qdvc);

            return new Variable(this.Name, vector);
        }

        protected override string getDefaultNamePrefix() { return defaultVectorDataNamePrefix; }

        public override string VariableType
        {
            get
            {
                return TransportKeywords.Type;
            }
        }

        public override void Import(ParameterDefinition data)
        {
            base.Import(data);
            foreach (Parameter p in data.Properties)
            {
                if (p.Name == TransportKeywords.Count)
                {
                    double d = 0;
                    p.GetValue(ref d);
                    // Values are written into the objects already held rather than through the
                    // property setters, so the Count setter's zero check does not run here.
                    this.count.Value = d;
                }
                else if (p.Name == TransportKeywords.InitType)
                {
                    string s = string.Empty;
                    p.GetValue(ref s);
                    // The mode must be one of the two exported strings; any other value throws
                    // InvalidOperationException. Property names that match no branch are ignored.
                    if (s == TransportKeywords.InitTypeFromTo) { this.type = InitialValueType.FromTo; }
                    else if (s == TransportKeywords.InitTypeFromStep) { this.type = InitialValueType.FromStep; }
                    else { throw new InvalidOperationException("unknown parameter"); }
                }
                else if (p.Name == TransportKeywords.ValFromToFrom)
                {
                    double d = 0;
                    p.GetValue(ref d);
                    this.fromToFromValue.Value = d;
                }
                else if (p.Name == TransportKeywords.ValFromToTo)
                {
                    double d = 0;
                    p.GetValue(ref d);
                    this.fromToToValue.Value = d;
                }
                else if (p.Name == TransportKeywords.ValFromStepFrom)
                {
                    double d = 0;
                    p.GetValue(ref d);
                    this.fromStepFromValue.Value = d;
                }
                else if (p.Name == TransportKeywords.ValFromStepStep)
                {
                    double d = 0;
                    p.GetValue(ref d);
                    this.fromStepStepValue.Value = d;
                }
            }
        }

        public override ParameterDefinition Export()
        {
            ParameterDefinition data = base.Export();

            // All six properties are written at index 0 whatever the mode, so the inactive pair
            // survives a round trip.
            data.AddProperty(TransportKeywords.Count, 0, this.count.Value);
            // The mode is written as "InitType.FromTo" or "InitType.FromStep", the exact strings
            // that Import accepts.
            data.AddProperty(TransportKeywords.InitType, 0,
                this.type == InitialValueType.FromTo ? TransportKeywords.InitTypeFromTo : TransportKeywords.InitTypeFromStep);
            data.AddProperty(TransportKeywords.ValFromToFrom, 0, this.fromToFromValue.Value);
            data.AddProperty(TransportKeywords.ValFromToTo, 0, this.fromToToValue.Value);
            data.AddProperty(TransportKeywords.ValFromStepFrom, 0, this.fromStepFromValue.Value);
            data.AddProperty(TransportKeywords.ValFromStepStep, 0, this.fromStepStepValue.Value);

            return data;
        }

        /// <summary>
        /// Property keys shared by Import and Export; the type key is also what VariableType
        /// reports.
        /// </summary>
        internal class TransportKeywords
        {
            private const string type = "VectorData";
            private const string count = "Count";
            private const string initType = "InitType";
            private const string initTypeFromTo = "InitType.FromTo";
            private const string initTypeFromStep = "InitType.FromStep";
            private const string valFromToFrom = "Value.FromToFrom";
            private const string valFromToTo = "Value.FromToTo";
            private const string valFromStepFrom = "Value.FromStepFrom";
            private const string valFromStepStep = "Value.FromStepStep";

            public static string Type
            {
                get { return type; }
            }

            public static string Count
            {
                get { return count; }
            }

            public static string InitType
            {
                get { return initType; }
            }

            public static string InitTypeFromTo
            {
                get { return initTypeFromTo; }
            }

            public static string InitTypeFromStep
            {
                get { return initTypeFromStep; }
            }

            public static string ValFromToFrom
            {
                get { return valFromToFrom; }
            }

            public static string ValFromToTo
            {
                get { return valFromToTo; }
            }

            public static string ValFromStepFrom
            {
                get { return valFromStepFrom; }
            }

            public static string ValFromStepStep
            {
                get { return valFromStepStep; }
            }
        }
    }
}
