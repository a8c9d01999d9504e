/*
 * Acts as a provider for an unrecognised keyword by reusing a CommentLineProvider. It reports that
 * provider's name and icon but its own stored keyword, and creates comment lines that carry the
 * stored comment text. It never claims an existing component, and it passes order 0 to the base.
 */
using Agilent.B1500.Nls;
using Agilent.B1500.Scripting.Program.ServiceInterface;

namespace Agilent.B1500.Scripting.Program
{
    internal class UnknownProgramComponentProvider : BuiltInProgramComponentProvider
    {
        CommentLineProvider provider;
        public string keyword;
        public string comment;
        public UnknownProgramComponentProvider(CommentLineProvider initProvider, string initKeyword, string initComment) : base(0)
        {
            this.provider = initProvider;
            this.keyword = initKeyword;
            this.comment = initComment;
        }
        public override string Name
        {
            get { return provider.Name; }
        }

        public override InterOpModels.RasterImageBearer Icon
        {
            get { return provider.Icon; }
        }
        public override IProgramComponent CreateProgramComponent()
        {
            // The cast requires the wrapped provider to produce a CommentLine; any other type
            // throws InvalidCastException.
            CommentLine comp = (CommentLine)provider.CreateProgramComponent();
            comp.Comment = this.comment;
            return comp; 
        }
        public override bool IsProgramComponentProvider(IProgramComponent component)
        {
            return false;
        }
        public override string Keyword
        {
            get { return keyword; }
        }
    }
}
