/*
 * Renders SQL either as a new string or into a caller's StringBuilder, optionally indented and
 * formatted; Clone returns a typed copy.
 */
#region
using System;
using System.Text;
#endregion

namespace de.BrileTia.Data.SQL.Builder {
    public interface IQueryBuilder : ICloneable
    {
        bool IsWritingQuery { get; }

        string Build();

        void Build(StringBuilder builder);

        void Build(StringBuilder builder, int indent);

        void Build(StringBuilder builder, FormatInfos format, int indent);

        IQueryBuilder Clone();
    }
}
