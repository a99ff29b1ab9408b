/*
 * Marks builders whose Having clause is a settable IWhereBuilder, the same type as WHERE.
 */
namespace de.BrileTia.Data.SQL.Builder
{
    public interface IHaveHavingBuilder
    {
        IWhereBuilder Having { get; set; }
    }
}
