/*
 * Builds and manages a try/on-error/finally block in a program tree. A new block starts with a
 * TrySubblock and an EndTrySubblock. A root block also gets a LocalVariablesDefinitionSubblock and
 * accepts only subblocks as children. It offers no provider candidates and exposes that subblock's
 * defined and instantiated script-object pools. TryBlockProvider creates non-root blocks and
 * recognises existing ones, and transport keeps only the comment-out flag.
 */
using System;

using Agilent.B1500.Transport;
using Agilent.B1500.Nls;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
    /// <summary>
    /// Try-OnError-Finallyブロックを実現するクラス
    /// </summary>
    public class TryBlock: BlockComponent,ITryBlock
    {
        /// <summary>
        /// When true, Insert rejects anything that is not a subblock and BuildProviderCandidates
        /// returns null.
        /// </summary>
        bool rootBlock;

        public TryBlock()
        {
            this.rootBlock = false;
            Insert(new TrySubblock());
            // The EndTrySubblock is inserted through the TrySubblock.
            // TrySubblock.GetNextComponentToRunAfterBlockExecution searches the TrySubblock's
            // later siblings for it and throws if it finds none.
            FirstChild.Insert(new EndTrySubblock());
        }

        public TryBlock(bool initRootBlock) : this()
        {
            // this() runs first, so the Try and EndTry subblocks exist before rootBlock is set.
            // The variables subblock added afterwards is a SubblockComponent and passes the
            // root-only check in Insert.
            this.rootBlock = initRootBlock;
            if (this.rootBlock) Insert(new LocalVariablesDefinitionSubblock());
        }

        protected TryBlock(TryBlock source) : base(source) 
        {
            // Only the root flag is copied here; everything else is left to the base copy
            // constructor.
            this.rootBlock = source.rootBlock; 
        }

        public override object Clone()
        {
            return new TryBlock(this);
        }

        public override void Insert(ProgramComponent newComp)
        {
            // In a root block, any component that is not a SubblockComponent raises
            // InvalidOperationException before the base insert runs.
            if (rootBlock && !(newComp is SubblockComponent))
            {
                throw new InvalidOperationException("This insertion is not allowed");
            }
            base.Insert(newComp);
        }

        public IdentifiableScriptObjectPool DefinedScriptObjectPool
        {
            get
            {
                // Returns null unless the first child is the variables subblock that the root
                // constructor adds.
                if (this.FirstChild is LocalVariablesDefinitionSubblock)
                {
                    LocalVariablesDefinitionSubblock variableBlock = (LocalVariablesDefinitionSubblock)this.FirstChild;
                    return variableBlock.DefinedScriptObjectPool;
                }
                return null;
            }
        }

        public override IProgramComponent GetSubstitutionComponent()
        {
            // Skips the variables subblock so that callers get the subblock after it; otherwise
            // returns the first child.
            if (this.FirstChild is LocalVariablesDefinitionSubblock) return this.FirstChild.NextSibling;
            return this.FirstChild;
        }

        public override ProgramComponentProviderSet BuildProviderCandidates(ProgramComponentProviderSet builtins)
        {
            // A root block offers no candidates at all and returns null rather than a set.
            if (this.rootBlock) return null;
            return base.BuildProviderCandidates(builtins);
        }

        public bool RootBlock
        {
            get { return this.rootBlock; }
            // Changing the flag later neither adds nor removes the variables subblock; it only
            // changes how Insert and BuildProviderCandidates behave.
            set { this.rootBlock = value; }
        }

        public IdentifiableScriptObjectPool InstanciatedScriptObjectPool
        {
            get
            {
                // Uses the same first-child test as DefinedScriptObjectPool but returns the
                // instantiated pool.
                if (this.FirstChild is LocalVariablesDefinitionSubblock)
                {
                    LocalVariablesDefinitionSubblock variableBlock = (LocalVariablesDefinitionSubblock)this.FirstChild;
                    return variableBlock.InstanciatedScriptObjectPool;
                }
                return null;
            }
        }
        #region "Transport I/F"

        public override string ComponentType
        {
            get { return TransportKeywords.Type; }
        }

        public override void Import(ProgramInstruction data)
        {
            // Transport carries only CommentOut; children and the root flag are not read here.
            this.CommentOut = data.CommentOut;
        }

        public override ProgramInstruction Export()
        {
            // Written under the type key "TryBlock", with CommentOut as its only data.
            ProgramInstruction data = new ProgramInstruction(this.ComponentType);

            data.CommentOut = this.CommentOut;

            return data;
        }

        internal class TransportKeywords
        {
            private const string type = "TryBlock";

            public static string Type
            {
                get { return type; }
            }
        }
        #endregion
    }

    /// <summary>
    /// TryBlockに対するProgramComponentProvider
    /// </summary>
    internal class TryBlockProvider : BuiltInProgramComponentProvider
    {
        public TryBlockProvider() : this(ProviderOrder.TryBlockProviderOrder){}

        public TryBlockProvider(int initOrder) : base(initOrder) {}

        public override string Name
        {
            get { return ProviderNames.TryBlockProviderName; }
        }

        public override InterOpModels.RasterImageBearer Icon
        {
            // Each call wraps the shared static bitmap in a new bearer.
            get { return new InterOpModels.RasterImageBearer(icon); }
        }

        public override IProgramComponent CreateProgramComponent()
        {
            // Blocks created here are non-root and are tagged with this provider's keyword.
            ProgramComponent comp = new TryBlock();
            comp.ProviderKeyword = Keyword;
            return comp;
        }

        public override bool IsProgramComponentProvider(IProgramComponent component)
        {
            // Claims any TryBlock, root or not.
            return component is TryBlock;
        }

        /// <summary>
        /// Loaded once from the embedded resource "TryBlock.bmp", which is looked up in the
        /// provider type's namespace.
        /// </summary>
        static readonly System.Drawing.Image icon = new System.Drawing.Bitmap(typeof(TryBlockProvider), "TryBlock.bmp");
    }
}
