/*
 * Declares a read-only Name string.
 */
namespace de.BrileTia.Core
{
	public interface IName
	{
        string Name { get; }
	}
}
