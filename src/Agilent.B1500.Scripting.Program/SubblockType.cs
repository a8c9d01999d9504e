/*
 * Lists the subblock kinds: mandatory or optional, each also in an exclusive form.
 */
namespace Agilent.B1500.Scripting.Program
{
    /// <summary>
    /// サブブロックの種類
    /// </summary>
    public enum SubblockType
    {
        Mandatory = 0,
        Optional = 1,
        MandatoryExclusive = 2,
        OptionalExclusive = 3
    }
}
