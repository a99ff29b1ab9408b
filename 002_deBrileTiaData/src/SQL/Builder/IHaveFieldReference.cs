/*
 * Marks builder parts that carry a settable field reference.
 */
namespace de.BrileTia.Data.SQL.Builder {
    public interface IHaveFieldReference
    {
        FieldReference Field { get; set; }
    }
}
