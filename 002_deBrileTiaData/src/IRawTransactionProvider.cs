/*
 * Extends the raw-connection provider with callbacks that receive a connection paired with a
 * DbTransaction.
 */
using System;
using System.Data.Common;
namespace de.BrileTia.Data
{
    public interface IRawTransactionProvider : IRawConnectionProvider
    {
        void UseRawTransaction(Action<DbConnection, DbTransaction> callback);
        T UseRawTransaction<T>(Func<DbConnection, DbTransaction, T> callback);
    }
}
