/*
 * Exposes a settable FieldReference that serves as a builder element's alias.
 */
namespace de.BrileTia.Data.SQL.Builder {
    public interface IAlias
    {
        FieldReference Alias { get; set; }
    }
}
