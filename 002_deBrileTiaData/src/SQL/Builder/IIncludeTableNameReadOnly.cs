/*
 * Lets code read the IncludeTableName flag without being able to change it.
 */
namespace de.BrileTia.Data.SQL.Builder
{
    public interface IIncludeTableNameReadOnly
    {
        bool IncludeTableName { get; }
    }
}
