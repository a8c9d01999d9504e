// $Header:$
using System;
using Agilent.B1500.Scripting;
using Agilent.B1500.Scripting.Program.ServiceInterface;
using Agilent.B1500.Transport;

namespace Agilent.B1500.Scripting.Program
{
    /// <summary>
    /// Holds channel name to be used in a service program.
    /// </summary>
    public class ChannelVariableDefinition :
        LocalVariableDefinition,
        IChannelVariableDefinition
    {
        /// <summary> Initializes the private data of this instance.
        /// </summary>
        public ChannelVariableDefinition()
            : this(null, null)
        {
        }

        /// <summary> Constructor
        /// </summary>
        /// <param name="local">Defines How to ensure that the name is unique in a local scope.</param>
        /// <param name="global">Defines How to ensure that the name is unique in a program as an entire.</param>
        public ChannelVariableDefinition(CheckNameUniquenessCallBack local, CheckNameUniquenessCallBack global)
            : base(local, global) 
        {
        }

        /// <summary> Copy constructor
        /// </summary>
        /// <param name="source"> ProgramComponent object to be copied</param>
        protected ChannelVariableDefinition(ChannelVariableDefinition source) : base (source)
        {
        }

        /// <summary>
        /// This enables deep copy of this instance.
        /// </summary>
        /// <returns>The deep copy of this instance.</returns>
        public override object Clone()
        {
            // Goes through the copy constructor, so the clone keeps the source's name and
            // uniqueness callbacks instead of drawing a new default name.
            return new ChannelVariableDefinition(this);
        }

        /// <summary>
        /// Creates the script object for internal use.
        /// This must be called after the instance is fully configured.
        /// </summary>
        /// <returns>The script object for internal use.</returns>
        public override IdentifiableScriptObject CreateIdentifiableScriptObject()
        {
            // Name is read at this point, so it must already hold its final value; a channel
            // variable becomes a Variable of DescriptorType.
            ScriptDataType type = new DescriptorType();
            return new Variable(Name, type);
        }

        /// <summary>
        /// Gets default variable name prefix.
        /// </summary>
        /// <returns>The default variable name prefix.</returns>
        protected override string getDefaultNamePrefix()
        {
            // assignUniqueName appends an index to this prefix, giving "MOD0", "MOD1" and so on.
            return defaultChannelNamePrefix;
        }

        /// <summary>
        /// Gets the text to specify variable type in the program file.
        /// </summary>
        public override string VariableType
        {
            get { return TransportKeywords.Type; }
        }

        internal class TransportKeywords
        {
            /// <summary>
            /// Export writes this text as the variable type, so renaming it changes what program
            /// files contain.
            /// </summary>
            private const string type = "Channel";
            public static string Type
            {
                get { return type; }
            }
        }
    }
}
