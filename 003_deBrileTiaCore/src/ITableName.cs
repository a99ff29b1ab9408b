/*
 * Declares a read-only TableName string.
 */
namespace de.BrileTia.Core
{
	public interface ITableName
	{
        string TableName { get; }
	}
}
