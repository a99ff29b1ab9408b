/*
 * Marks builders that expose a settable ISelectField through Fields.
 */
namespace de.BrileTia.Data.SQL.Builder {
    public interface IHaveFieldsBuilder
    {
        ISelectField Fields { get; set; }
    }
}
