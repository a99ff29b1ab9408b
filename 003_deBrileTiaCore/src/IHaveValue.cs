/*
 * Exposes only whether the implementer currently holds a value.
 */
namespace de.BrileTia.Core
{
	public interface IHaveValue
	{
        bool HasValue { get; }
	}
}
