/*
 * Comparison fragments: a cloneable, buildable block carrying an Operator, plus a generic form
 * that types its left and right operands.
 */
using de.BrileTia.Core;

namespace de.BrileTia.Data.SQL.Builder
{
    public interface IComparer<TLeft, TRight> : IComparer
    {
        TLeft Left { get; set; }
        TRight Right { get; set; }
    }

    public interface IComparer : IBlock<IComparer>, de.BrileTia.Core.ICloneable<IComparer>
    {
        Operator Operator { get; set; }
    }
}
