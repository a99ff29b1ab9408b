#region

using System.Text.RegularExpressions;
using de.BrileTia.Core;
using MySql.Data.MySqlClient;

#endregion

namespace de.BrileTia.Data.MySQL {
    /// <summary>
    ///     This is just the MySQl implementation of the ConnectionHandler
    /// </summary>
    public abstract class MySqlHandler : ConnectionHandler<MySqlConnection, MySqlCommand, MySqlDataReader,
        MySqlTransaction, MySqlConnectionStringBuilder> {
        /// <summary>
        /// Registration runs once per process, before the first handler is used.
        /// </summary>
        static MySqlHandler() {
            DetailedExceptionWriter.Register<MySqlException>(GetMysqlExceptionMessage);
        }

        /// <param name="setCurrent">
        ///     Define during construction if the created handler should be set to <see cref="ThreadStore.Current" />. Default is
        ///     <see langword="true" />
        /// </param>
        protected MySqlHandler(bool setCurrent = true) : base(setCurrent) {
        }

        protected override long ExecuteNonQuery(MySqlCommand command) {
            var affected = command.ExecuteNonQuery();
            // LastInsertedId is 0 when the command generated no key, so the affected row count is
            // returned instead; a write that does create a key returns the key, not the count.
            return command.LastInsertedId == 0 ? affected : command.LastInsertedId;
        }

        /// <summary>
        ///     Analyzes an MySqlException and returns an proper and detailed message.
        /// </summary>
        /// <param name="ex">The DbException to analyze</param>
        /// <returns>The detailed message</returns>
        private static string GetMysqlExceptionMessage(MySqlException ex) {
            var errorCode = (MySqlErrorCode) ex.Number;
            Match match;

            switch (errorCode) {
                // Only a foreign-key block on delete or update is rewritten; every other error
                // keeps its own message.
                case MySqlErrorCode.RowIsReferenced2:
                    match = Regex.Match(ex.Message,
                        ".+ \\(`(\\w+)`\\.`(\\w+)`.+\\(`(\\w+)`\\) REFERENCES `(\\w+)` \\(`(\\w+)`\\)");
                    // If the message text does not have the expected shape, the unchanged message
                    // is returned.
                    if (!match.Success)
                        return ex.Message;
                    return
                        $"Can not update {match.Groups[4].Value}.{match.Groups[5]}! A constrained to {match.Groups[2]}.{match.Groups[3]} failed!";
                default:
                    return ex.Message;
            }
        }
    }
}
