/*
 * Implements the try line of a try block and its per-run bookkeeping. It performs no action
 * itself. Execution enters its first child, or, when it has none, jumps to the next
 * FinallySubblock or EndTrySubblock among its siblings. BlockStatus and PropagatingException hold
 * runtime state that ResetSubblockExecutionState clears and that XML serialization skips. Which
 * OnError and Finally subblocks it offers as candidates depends on the sibling that follows.
 */
using System;
using System.Xml.Serialization;

using Agilent.B1500.Transport;
using Agilent.B1500.Nls;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
    /// <summary>
    /// TryBlockコンポーネントのサブブロックであるTrySubblock
    /// </summary>
    public class TrySubblock: SubblockComponent,ITrySubblock
    {
        /// <summary>
        /// Runtime state. The copy constructor does not copy it, so a clone starts at Normal with a
        /// null exception.
        /// </summary>
        BlockStatus blockStatus;
        NlsException propagatingException;

        public TrySubblock()
        {
        }
        protected TrySubblock(TrySubblock source) : base(source){}

        public override object Clone()
        {
            return new TrySubblock(this);
        }

        public override LineInfo[] GetLineInfo()
        {
            LineInfo[] lineInfos = new LineInfo[1];
            // Produces one display line: the try statement text with indent, breakpoint and
            // comment-out flags.
            lineInfos[0] = new LineInfo(ProgramComponentStatements.TryStatement, this.GetIndentToDisplay(), this.IsBreakPointVisible(), this.IsCommentOut());
            return lineInfos;
        }

        public override ProgramComponentProviderSet BuildProviderCandidates(ProgramComponentProviderSet builtins)
        {
            // There are three cases. Followed by OnError, nothing is added. Followed by Finally,
            // only OnError is offered. Followed by anything else, for example EndTry, both OnError
            // and Finally are offered.
            if (this.NextSibling is OnErrorSubblock || this.NextSibling is FinallySubblock)
            {
                if (!(this.NextSibling is OnErrorSubblock))
                {
                    builtins.Add(new OnErrorSubblockProvider());
                }
            }
            else
            {
                builtins.Add(new OnErrorSubblockProvider());
                builtins.Add(new FinallySubblockProvider());
            }
            return base.BuildProviderCandidates(builtins);
        }

        public override SubblockType SubblockType
        {
            get { return SubblockType.MandatoryExclusive; }
        }

        public override void ResetSubblockExecutionState()
        {
            // Returns to Normal and drops any held exception, so a new run does not see the
            // previous run's error.
            this.blockStatus = BlockStatus.Normal;
            this.propagatingException = null;
        }
        /// <summary>
        /// The try line itself has no action; control moves on through getNextComponentToRun.
        /// </summary>
        protected override void run(IdentifiableScriptObjectPool pool) {}

        protected override ProgramComponent getNextComponentToRun()
        {
            if (FirstChild != null)
            {
                // A non-executable first child hands the search on through its own
                // GetNextComponentToRun.
                if (FirstChild.IsExecutable()) return FirstChild;
                else return FirstChild.GetNextComponentToRun();
            }
            else
            {
                // An empty try body skips straight to the Finally or EndTry subblock.
                return this.GetNextComponentToRunAfterBlockExecution();
            }
        }

        /// <summary>
        /// Tryブロックが実行終了したのち、実行すべきコンポーネントを返す
        /// 
        /// 後続のサブブロックのうち、最初に見つかったFinallySubblockまたはEndTrySubblockが返される
        /// どちらも見つからない場合は例外となる
        /// </summary>
        public override ProgramComponent GetNextComponentToRunAfterBlockExecution()
        {
            // Walks forward from the next sibling and passes over any OnError subblock, so normal
            // completion never enters it.
            for (ProgramComponent pc = this.NextSibling; pc != null; pc = pc.NextSibling)
            {
                if (pc is FinallySubblock || pc is EndTrySubblock) return pc;
            }
            throw new InvalidOperationException("At least EndTrySubblock must be included in this list");
        }

        /// <summary>
        /// XmlIgnore keeps this runtime status out of serialized data.
        /// </summary>
        [XmlIgnore]
        public BlockStatus BlockStatus
        {
            get { return blockStatus; }
            set { blockStatus = value; }
        }


        [XmlIgnore]
        public NlsException PropagatingException
        {
            get { return this.propagatingException; }
            set { this.propagatingException = value; }
        }
        #region "Transport I/F"
        public override string ComponentType
        {
            get { return TransportKeywords.Type; }
        }

        public override void Import(ProgramInstruction data)
        {
            // Only CommentOut is transported.
            this.CommentOut = data.CommentOut;
        }

        public override ProgramInstruction Export()
        {
            ProgramInstruction data = new ProgramInstruction(this.ComponentType);

            data.CommentOut = this.CommentOut;

            return data;
        }

        internal class TransportKeywords
        {
            private const string type = "TrySubblock";

            public static string Type
            {
                get { return type; }
            }
        }
        #endregion
    }
}
