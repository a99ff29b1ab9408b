/*
 * Builder fragment that writes itself into a shared StringBuilder at a given indent.
 */
#region
using System.Text;
#endregion

namespace de.BrileTia.Data.SQL.Builder
{
    public interface IBlock<T> : IBlock
    {
        bool HasValues { get; } 

        void Build(StringBuilder builder, FormatInfos format, int indent);
    }
}
