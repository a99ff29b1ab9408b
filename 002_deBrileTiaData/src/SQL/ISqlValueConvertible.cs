/*
 * Lets a value render itself as SQL text under the given escape options.
 */
namespace de.BrileTia.Data.SQL
{
    public interface ISqlValueConvertible
    {
        string ToSQLValue(StringEscapeOptions stringEscapeOptions);
    }
}
