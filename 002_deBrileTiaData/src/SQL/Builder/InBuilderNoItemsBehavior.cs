/*
 * Chooses whether an IN filter runs or is skipped when it has no items.
 */
namespace de.BrileTia.Data.SQL.Builder
{
    public enum InBuilderNoItemsBehavior
    {
        DoNotExecuteIfEmpty,
        ExecuteOnEmpty,
    }
}
