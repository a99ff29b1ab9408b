/*
 * Makes the IncludeTableName flag settable by redeclaring it with a setter.
 */
namespace de.BrileTia.Data.SQL.Builder
{
    public interface IIncludeTableName : IIncludeTableNameReadOnly
    {
        bool IncludeTableName { get; set; }
    }
}
