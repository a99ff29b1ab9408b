/*
 * Declares a boolean IsNot flag that can be read and set.
 */
namespace de.BrileTia.Core
{
	public interface IIsNot
	{
        bool IsNot { get; set; }
	}
}
