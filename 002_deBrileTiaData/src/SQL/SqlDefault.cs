/*
 * Represents the SQL DEFAULT keyword as a value, rendered as DEFAULT whatever escape options are
 * given; the shared Instance can be reused.
 */
namespace de.BrileTia.Data.SQL
{
    using System.Diagnostics;

    [DebuggerDisplay("DEFAULT")]
    public class SqlDefault : ISqlValueConvertible
    {
        public string ToSQLValue(StringEscapeOptions stringEscapeOptions)
        {
            return "DEFAULT";
        }

        public static readonly SqlDefault Instance = new SqlDefault();
    }
}
