/*
 * Reference with a HasValue flag that is hidden from editor IntelliSense listings.
 */
#region
using System.ComponentModel;
#endregion

namespace de.BrileTia.Data.SQL.Builder {
    public interface IReference
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        bool HasValue { get; }
    }
}
