/*
 * Marks builder parts that have a settable case-insensitivity flag.
 */
namespace de.BrileTia.Data.SQL.Builder {
    public interface IIgnoreCase
    {
        bool IgnoreCase { get; set; }
    }
}
