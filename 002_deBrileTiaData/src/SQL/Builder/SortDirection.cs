/*
 * Sort directions, each tagged with its ASC or DESC keyword text.
 */
namespace de.BrileTia.Data.SQL.Builder {
    public enum SortDirection {
        [StringRepresentation("ASC")]
        Ascending,
        [StringRepresentation("DESC")]
        Decending
    }
}
