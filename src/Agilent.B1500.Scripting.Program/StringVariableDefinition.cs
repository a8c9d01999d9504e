/*
 * Defines a string variable that a program hands to scripts. It holds an initial text, can be
 * cloned, and turns into a script Variable that wraps a StringType. Import and Export first defer
 * to the base class and then read or write one extra property under the key "Value". The variable
 * type is reported as "String".
 */
using System;

using Agilent.B1500.DataModels;
using Agilent.B1500.Transport;
using Agilent.B1500.Nls;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program

{
    /// <summary>
    /// プログラムがスクリプトに与える文字列変数の定義です。
    /// </summary>
    public class StringVariableDefinition : LocalVariableDefinition, IStringVariableDefinition
    {
        private string val;                    // 文字列領域の初期値

        public StringVariableDefinition() : this(null, null)
        {
        }

        /// <summary>
        /// A fresh definition holds an empty string rather than null.
        /// </summary>
        public StringVariableDefinition(CheckNameUniquenessCallBack local, CheckNameUniquenessCallBack global) : base(local, global)
        {
            this.val = "";
        }

        /// <summary>
        /// Used by Clone; the base state and the current text are both carried over.
        /// </summary>
        protected StringVariableDefinition(StringVariableDefinition source) : base(source)
        {
            this.val = source.val;
        }


        public override object Clone()
        {
            return new StringVariableDefinition(this);
        }

        /// <summary>
        /// 文字列変数の値
        /// </summary>
        public string Value
        {
            set
            {
                this.val = value;
            }
            get
            {
                return this.val;
            }
        }

        protected override string getDefaultNamePrefix() { return defaultStringNamePrefix; }

        public override string VariableType
        {
            get
            {
                return TransportKeywords.Type;
            }
        }

        public override IdentifiableScriptObject CreateIdentifiableScriptObject()
        {
            // Builds the runtime variable from the current name and text, creating a new Variable
            // on each call.
            return new Variable(this.Name, new StringType(val));
        }

        public override void Import(ParameterDefinition data)
        {
            base.Import(data);
            foreach (Parameter p in data.Properties)
            {
                // Only a property named "Value" is read here; if none matches, val keeps its
                // previous content.
                if (p.Name == TransportKeywords.Val) p.GetValue(ref val);
            }
        }

        public override ParameterDefinition Export()
        {
            ParameterDefinition data = base.Export();

            // The text is added at index 0 after the base properties, under the same key that
            // Import looks for.
            data.AddProperty(TransportKeywords.Val, 0, val);
            return data;
        }

        internal class TransportKeywords
        {
            private const string type = "String";
            private const string val = "Value";

            public static string Type
            {
                get { return type; }
            }

            public static string Val
            {
                get { return val; }
            }
        }
    }
}
