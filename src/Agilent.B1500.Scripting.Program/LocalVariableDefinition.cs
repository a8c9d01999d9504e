using System;
using System.Xml.Serialization;
using Agilent.B1500.Scripting;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Scripting.Program
{
    /// <summary>
    /// Base class of the variable definitions used in a service program.
    /// </summary>
    [XmlInclude(typeof(NumericVariableDefinition))]
    [XmlInclude(typeof(ChannelVariableDefinition))]
    [XmlInclude(typeof(VectorDataVariableDefinition))]
    [XmlInclude(typeof(StringVariableDefinition))]
    public abstract class LocalVariableDefinition :
        MarshalByRefObject,
        ILocalVariableDefinition,
        ICloneable
    {
        /// <summary>
        /// Default names are a prefix followed by an index, for example "NUM0" or "STR3".
        /// </summary>
        protected const string defaultChannelNamePrefix = "MOD";
        protected const string defaultNumericNamePrefix = "NUM";
        protected const string defaultStringNamePrefix = "STR";
        protected const string defaultVectorDataNamePrefix = "VECT";

        private string name;
        private string description;
        private CheckNameUniquenessCallBack localNameCheck;
        private CheckNameUniquenessCallBack globalNameCheck;

        /// <summary>
        /// This enables deep copy of this instance.
        /// </summary>
        /// <returns>The deep copy of this instance.</returns>
        public abstract object Clone();

        /// <summary>
        /// Creates the script object for internal use.
        /// </summary>
        /// <returns>The script object for internal use.</returns>
        public abstract IdentifiableScriptObject CreateIdentifiableScriptObject();

        /// <summary>
        /// Gets default variable name prefix.
        /// </summary>
        /// <returns>The default variable name prefix.</returns>
        protected abstract string getDefaultNamePrefix();

        /// <summary>
        /// Gets the text to specify variable type in the program file.
        /// </summary>
        public abstract string VariableType
        {
            get;
        }

        /// <summary> Initializes the private data of this instance.
        /// </summary>
        public LocalVariableDefinition()
            : this(null, null)
        {
        }

        /// <summary> Constructor
        /// </summary>
        /// <param name="local">Defines How to ensure that the name is unique in a local scope.</param>
        /// <param name="global">Defines How to ensure that the name is unique in a program as an entire.</param>
        public LocalVariableDefinition(CheckNameUniquenessCallBack local, CheckNameUniquenessCallBack global)
        {
            // Fields are set before assignUniqueName calls the virtual getDefaultNamePrefix.
            // Called from this constructor, the override runs before the derived constructor body,
            // so an override must not rely on fields of the derived class.
            name = string.Empty;
            description = string.Empty;
            localNameCheck = local;
            globalNameCheck = global;
            // Without a global callback the name stays empty.
            name = assignUniqueName();
        }

        /// <summary> Copy constructor
        /// </summary>
        /// <param name="source"> LocalVariableDefinition object to be copied</param>
        protected LocalVariableDefinition(LocalVariableDefinition source)
        {
            // Shares the callbacks with the source. No new name is generated and the copied name
            // is not checked for uniqueness.
            name = source.name;
            description = source.description;
            localNameCheck = source.localNameCheck;
            globalNameCheck = source.globalNameCheck;
        }

        /// <summary>
        /// Gets or sets the variable name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set
            {
                // Assigning the current name again skips validation, so a variable never collides
                // with its own name in the local check.
                if (name != value)
                {
                    // Label validation runs before the uniqueness check, so an invalid name fails
                    // before localNameCheck is called.
                    IdentifiableScriptObject.AssertLabelAsUserDefinedObject(value);
                    // A rename is checked only against the local callback, which must return true
                    // when the name is free. With no callback, any valid label is accepted.
                    if (localNameCheck != null && !localNameCheck(value))
                    {
                        throw new VariableNameDuplicatedException();
                    }
                    name = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the variable description.
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }

        /// <summary>
        /// Sets the callbacks to check the name uniqueness.
        /// </summary>
        /// <param name="local">Defines How to ensure that the name is unique in a local scope.</param>
        /// <param name="global">Defines How to ensure that the name is unique in a program as an entire.</param>
        public void SetCheckNameUniquenessCallback(CheckNameUniquenessCallBack local, CheckNameUniquenessCallBack global)
        {
            // Replacing the callbacks neither re-checks nor renames the current name.
            localNameCheck = local;
            globalNameCheck = global;
        }

        /// <summary>
        /// Creates the script object defined by this instance.
        /// </summary>
        /// <returns>The script object for internal use.</returns>
        public virtual IdentifiableScriptObject CreateDefinedScriptObject()
        {
            return CreateIdentifiableScriptObject();
        }

        /// <summary>
        /// Generates a default name that is unique in the program.
        /// </summary>
        /// <returns>The unique name, or an empty string when no global check is given.</returns>
        private string assignUniqueName()
        {
            if (globalNameCheck != null)
            {
                // Tries the prefix with 0, 1, 2 and so on, and returns the first candidate the
                // callback accepts. The loop never ends if the callback never returns true.
                int index = 0;
                while (true)
                {
                    string candidate = getDefaultNamePrefix() + index.ToString();
                    if (globalNameCheck(candidate))
                    {
                        return candidate;
                    }
                    index++;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Obtains the field values from the data.
        /// </summary>
        /// <param name="data">A transport object which is created by the instance from itself.</param>
        public virtual void Import(ParameterDefinition data)
        {
            // Assigns the fields directly, bypassing the Name setter's label and uniqueness
            // checks. The type text in data is not compared with VariableType.
            name = data.Name;
            description = data.Description;
        }

        /// <summary>
        /// Creates the transport object from the field values.
        /// </summary>
        /// <returns>A transport object which can travel through Remoting boundary.</returns>
        public virtual ParameterDefinition Export()
        {
            // The type text comes from the subclass, for example "Channel".
            ParameterDefinition retVal = new ParameterDefinition(name, VariableType);
            retVal.Description = description;
            return retVal;
        }
    }
}
