/*
 * Typed variant of the command executor: callbacks receive the provider's own DbCommand and
 * DbDataReader subclasses instead of the base types, and the value-returning overloads hand back
 * whatever the callback returns.
 */
#region
using System;
using System.Data.Common;
#endregion

namespace de.BrileTia.Data {
    public interface ICommandExecutor<TConnection, TCommand, TDataReader, TTransaction> : ICommandExecutor, IDisposable
        where TConnection : DbConnection where TCommand : DbCommand where TDataReader : DbDataReader where TTransaction : DbTransaction {
        T CreateCommand<T>(Command command, Func<TCommand, T> commandCallback);

        void CreateCommand(Command command, Action<TCommand> commandCallback);

        T ExecuteReader<T>(Command command, Func<TDataReader, T> readerCallback);

        void ExecuteReader(Command command, Action<TDataReader> readerCallback);
    }
}
