/*
 * Renders a query builder to its SQL text by letting StringBuilderExtension.Build supply the
 * StringBuilder it writes into.
 */
namespace de.BrileTia.Data.SQL.Builder
{
    public static class IQueryBuilderExtension
    {
        #region Build()
        public static string Build(this IQueryBuilder builder)
            => StringBuilderExtension.Build((stringBuilder) => builder.Build(stringBuilder));
        #endregion

        #region BuildAsDebuggerDisplayString()
        /// <summary>
        /// Debugger views show exactly the SQL that Build returns.
        /// </summary>
        internal static string BuildAsDebuggerDisplayString(this IQueryBuilder builder)
            => builder.Build();
        #endregion
    }
}
