/*
 * Join kinds; each member's StringRepresentation holds its SQL keywords, and the outer joins are
 * spelled out in full.
 */
namespace de.BrileTia.Data.SQL.Builder {
    public enum Join {
        [StringRepresentation("INNER JOIN")]
        InnerJoin,
        [StringRepresentation("LEFT OUTER JOIN")]
        LeftJoin,
        [StringRepresentation("RIGHT OUTER JOIN")]
        RightJoin,
        [StringRepresentation("FULL OUTER JOIN")]
        FullJoin
    }
}
