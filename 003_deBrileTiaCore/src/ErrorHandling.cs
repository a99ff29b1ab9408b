/*
 * Three outcomes on error: throw, use a default, or return null.
 */
namespace de.BrileTia.Core
{
    public enum ErrorHandling
    {
        Throw = 0,
        Default = 1,
        Null = 2
    }
}
