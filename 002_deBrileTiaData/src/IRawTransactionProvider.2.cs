/*
 * Combines the untyped transaction and connection providers with typed overloads whose callbacks
 * receive the provider-specific connection together with its transaction.
 */
#region
using System;
using System.Data.Common;
#endregion

namespace de.BrileTia.Data {
    public interface IRawTransactionProvider<TConnection, TTransaction> : IRawTransactionProvider,
        IRawConnectionProvider, IRawConnectionProvider<TConnection> where TConnection : DbConnection
        where TTransaction : DbTransaction {
        void UseRawTransaction(Action<TConnection, TTransaction> callback);

        T UseRawTransaction<T>(Func<TConnection, TTransaction, T> callback);
    }
}
