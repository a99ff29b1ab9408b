/*
 * Wraps a failure together with the command text, connection and transaction involved, while
 * keeping the message generic. The command text appears only while a debugger is attached, for
 * example "Failed to execute command 'SELECT 1'!" instead of "Failed to execute command!".
 */
namespace de.BrileTia.Data
{
    using System;
    using System.Data.Common;
    using System.Diagnostics;

    public class ConnectionHandlerException : Core.LSException
    {
        public ConnectionHandlerException(Exception innerException, string commandText, DbConnection connection, DbTransaction transaction)
          : base(innerException)
        {
            this.CommandString = commandText;
            this.Connection = connection;
            this.Transaction = transaction;
        }

        public string CommandString { get; private set; }

        public DbConnection Connection { get; private set; }

        public DbTransaction Transaction { get; private set; }

        protected override string GetMessage()
        {
            string result = "Failed to execute command";

            if (Debugger.IsAttached)
            {
                result += $" '{this.CommandString}'";
            }

            return result + "!";
        }
    }
}
