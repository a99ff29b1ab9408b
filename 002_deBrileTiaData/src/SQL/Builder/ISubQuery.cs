/*
 * Buildable block that wraps a settable ISelectBuilder as a subquery.
 */
namespace de.BrileTia.Data.SQL.Builder {
    public interface ISubquery : IBlock<ISubquery> {
        ISelectBuilder Select { get; set; }
    }
}
