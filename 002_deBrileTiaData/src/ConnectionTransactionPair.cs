/*
 * Bundles a database connection with a transaction into one immutable value that converts
 * implicitly to either part, so a pair can be passed where only one is wanted.
 */
using System.Data.Common;

namespace de.BrileTia.Data
{
    public struct ConnectionTransactionPair<TConnection, TTransaction> where TConnection : DbConnection
                                                                        where TTransaction : DbTransaction
    {
        #region ctor
        /// <summary>
        /// Stores both arguments as given; nothing checks them for null or that the transaction
        /// belongs to the connection.
        /// </summary>
        public ConnectionTransactionPair(TConnection connection, TTransaction transaction)
        {
            Connection = connection;
            Transaction = transaction;
        }
        #endregion

        #region Connection
        public TConnection Connection { get; }
        #endregion

        #region Transaction
        public TTransaction Transaction { get; }
        #endregion

        #region Cast Operators
        public static implicit operator TConnection(ConnectionTransactionPair<TConnection, TTransaction> pair) => pair.Connection;

        public static implicit operator TTransaction(ConnectionTransactionPair<TConnection, TTransaction> pair) => pair.Transaction;
        #endregion
    }
}
