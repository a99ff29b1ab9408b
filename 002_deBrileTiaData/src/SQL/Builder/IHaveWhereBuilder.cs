/*
 * Marks builders that expose a settable IWhereBuilder as Where.
 */
namespace de.BrileTia.Data.SQL.Builder {
    public interface IHaveWhereBuilder
    {
        IWhereBuilder Where { get; set; }
    }
}
