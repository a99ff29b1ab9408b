/*
 * Keeps a fixed-size pool of open database connections for one provider and runs commands on them.
 * Connect builds the pool: it disposes any earlier pool, creates ConnectionCount boxes and opens
 * one connection per box from the subclass's connection string builder. Each instance operation
 * borrows a pooled connection by wrapping it in a command executor, hands the executor to a
 * callback and disposes it afterwards. The static Sql* methods do the same through the Current
 * handler. The non-generic base holds what does not depend on the provider types: the current base
 * handler, the trace source, the free-count event and a dispose pattern that runs InternalDispose
 * once.
 */
namespace de.BrileTia.Data
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Diagnostics;

    public abstract class ConnectionHandler<TConnection, TCommand, TDataReader, TTransaction, TConnectionStringBuilder> : ConnectionHandler, ICommandExecutor<TConnection, TCommand, TDataReader, TTransaction>
      where TConnection : DbConnection
      where TCommand : DbCommand
      where TDataReader : DbDataReader
      where TTransaction : DbTransaction
      where TConnectionStringBuilder : DbConnectionStringBuilder
    {
        /// <summary>
        /// A static field in a generic class exists once per set of type arguments, so each
        /// provider combination has its own current handler, separate from the base class's
        /// CurrentBaseHandler.
        /// </summary>
        private static ConnectionHandler<TConnection, TCommand, TDataReader, TTransaction, TConnectionStringBuilder> _Current;

        /// <summary>
        /// Null until Connect runs and null again after disposal; IsValid, FreeConnections and
        /// every executor request depend on it being set.
        /// </summary>
        private ConnectionPool<TConnection> connectionPool;

        /// <summary>
        /// With setCurrent, the base constructor first registers this instance as
        /// CurrentBaseHandler, then this constructor makes it Current for its type arguments; in
        /// both places the most recently constructed instance replaces the earlier one.
        /// </summary>
        protected ConnectionHandler(bool setCurrent = true)
          : base(setCurrent)
        {
            if (setCurrent)
            {
                Current = this;
            }
        }

        /// <summary>
        /// Carries the library command and the provider command built from it to CommandCreation
        /// subscribers.
        /// </summary>
        public class CommandCreationEventArgs : EventArgs
        {
            internal CommandCreationEventArgs(Command commandString, TCommand cmd)
            {
                Command = commandString;
                DbCommand = cmd;
            }

            public Command Command { get; }

            public TCommand DbCommand { get; }
        }

        /// <summary>
        /// Raised by InvokeOnCommandCreation before the OnCommandCreation hook runs.
        /// </summary>
        public event EventHandler<CommandCreationEventArgs> CommandCreation;

        public static ConnectionHandler<TConnection, TCommand, TDataReader, TTransaction, TConnectionStringBuilder> Current
        {
            // Throws instead of returning null, so every static Sql* method fails with this
            // message when no handler has been constructed or set.
            get => _Current ?? throw new InvalidOperationException("Current not set! Create a instance of ConnectionHandler first!");

            set
            {
                _Current = value;
            }
        }

        /// <summary>
        /// False both when no handler is set and when the current handler has no pool or an empty
        /// pool.
        /// </summary>
        public static bool CurrentIsValid => _Current?.IsValid ?? false;

        /// <summary>
        /// Throws when no pool exists, that is before Connect or after disposal, rather than
        /// reporting zero.
        /// </summary>
        public override int FreeConnections => (connectionPool ?? throw new InvalidOperationException("No connections!")).UnusedItemsCount;

        public override bool IsValid => connectionPool != null && connectionPool.TotalItemsCount > 0;

        /// <summary>
        /// Creates a command with the current connection handler
        /// </summary>
        public static T SqlCreateCommand<T>(Command command, Func<TCommand, T> commandCallback)
        {
            // Like every Sql* method, this forwards to the same-named instance method on Current,
            // so it throws InvalidOperationException when no handler is set and otherwise holds
            // one pooled connection only for the length of the call.
            return Current.CreateCommand(command, commandCallback);
        }

        public static void SqlCreateCommand(Command command, Action<TCommand> commandCallback)
        {
            Current.CreateCommand(command, commandCallback);
        }

        public static void SqlExecuteMap<TMappable>(Command command, Func<TMappable, bool> canContinue)
          where TMappable : Core.Mapper.IMappable, new()
        {
            Current.ExecuteMap(command, canContinue);
        }

        public static TCollection SqlExecuteMap<TCollection, TMappable>(
          Command command,
          Func<TMappable, bool> canContinue)
          where TCollection : ICollection<TMappable>, new()
          where TMappable : Core.Mapper.IMappable, new()
        {
            return Current.ExecuteMap<TCollection, TMappable>(command, canContinue);
        }

        #region ExecuteMapAll

        /// <summary>
        /// Returns all result data (as objects of <see cref="TMappable"/>).
        /// </summary>
        /// <typeparam name="TMappable">The type of each data object. Must be <see cref="Core.Mapper.IMappable"/></typeparam>
        /// <param name="command">The command to execute.</param>
        /// <returns>All result objects.</returns>
        public static List<TMappable> SqlExecuteMapAll<TMappable>(Command command)
          where TMappable : Core.Mapper.IMappable, new()
        {
            return Current.ExecuteMapAll<TMappable>(command);
        }

        /// <summary>
        /// Returns all result data (as objects of <see cref="TMappable"/>).
        /// </summary>
        /// <typeparam name="TCollection">Type of the collection.</typeparam>
        /// <typeparam name="TMappable">The type of each data object. Must be <see cref="Core.Mapper.IMappable"/></typeparam>
        /// <param name="command">The command to execute.</param>
        /// <returns>A collection of <see cref="TCollection"/> containing all result objects.</returns>
        public static TCollection SqlExecuteMapAll<TCollection, TMappable>(Command command)
          where TCollection : ICollection<TMappable>, new()
          where TMappable : Core.Mapper.IMappable, new()
        {
            return Current.ExecuteMapAll<TCollection, TMappable>(command);
        }
        #endregion

        #region ExecuteMapSingle

        /// <summary>
        /// Returns a single result object or null, if no data is available.
        /// </summary>
        /// <typeparam name="TMappable">The type of the result object. Must be <see cref="Core.Mapper.IMappable"/></typeparam> 
        /// <param name="command">The command to execute.</param>
        /// <returns>A single result object or null.</returns>
        public static TMappable SqlExecuteMapSingle<TMappable>(Command command)
          where TMappable : Core.Mapper.IMappable, new()
        {
            return Current.ExecuteMapSingle<TMappable>(command);
        }
        #endregion

        public static long SqlExecuteNonQuery(Command command)
        {
            return Current.ExecuteNonQuery(command);
        }

        #region ExecuteReader
        
        public static T SqlExecuteReader<T>(Command command, Func<TDataReader, T> readerCallback)
        {
            return Current.ExecuteReader(command, readerCallback);
        }

        public static void SqlExecuteReader(Command command, Action<TDataReader> readerCallback)
        {
            Current.ExecuteReader(command, readerCallback);
        }
        #endregion

        #region ExecuteScalar
        /// <summary>
        /// Execute a command and returns a value of type T of executing the command.
        /// </summary>
        /// <typeparam name="T">The type of the value that should be returned.</typeparam>
        /// <param name="command">The command to execute.</param>
        /// <returns>The first object (typed as <see cref="T"/>) of the first column of the first row of the result and null if there is no result.</returns>
        public static T SqlExecuteScalar<T>(Command command)
        {
            return Current.ExecuteScalar<T>(command);
        }

        /// <summary>
        /// Execute a command and returns the first object of the first column of the first row of the result or null, if no result exists.
        /// </summary>
        /// <param name="command">The command to execute.</param>
        /// <returns>The first object (typed as object) of the first column of the first row of the result and null if there is no result.</returns>
        public static object SqlExecuteScalar(Command command)
        {
            return Current.ExecuteScalar(command);
        }
        #endregion

        #region UseConnection
        /// <summary>
        /// Creates a command executor too supports automatically the disposing of its resources.
        /// </summary>
        /// <param name="useCallback">A callback that defines the context the created command executor can used in.</param>
        public static void SqlUseConnection(Action<ICommandExecutor<TConnection, TCommand, TDataReader, TTransaction>> useCallback)
        {
            Current.UseConnection(useCallback);
        }

        /// <summary>
        /// Unlike the callback overloads, this returns the executor itself; the caller owns it and
        /// must dispose it.
        /// </summary>
        public static ICommandExecutor<TConnection, TCommand, TDataReader, TTransaction> SqlUseConnection()
        {
            return Current.UseConnection();
        }

        public static T SqlUseConnection<T>(Func<ICommandExecutor<TConnection, TCommand, TDataReader, TTransaction>, T> useCallback)
        {
            return Current.UseConnection(useCallback);
        }
        #endregion

        #region UseTransaction
        /// <summary>
        /// Returns the transaction executor itself; the caller owns it and must dispose it, while
        /// the callback overload below disposes it automatically.
        /// </summary>
        public static ITransactionCommandExecutor<TConnection, TCommand, TDataReader, TTransaction> SqlUseTransaction(
          IsolationLevel isolationLevel = IsolationLevel.Unspecified,
          bool autoCommitOrRollback = true)
        {
            return Current.UseTransaction(isolationLevel, autoCommitOrRollback);
        }

        public static void SqlUseTransaction(
          Action<ITransactionCommandExecutor<TConnection, TCommand, TDataReader, TTransaction>> callback,
          IsolationLevel isolationLevel = IsolationLevel.Unspecified,
          bool autoCommitOrRollback = true)
        {
            Current.UseTransaction(callback, isolationLevel, autoCommitOrRollback);
        }
        #endregion

        /// <summary>
        /// Rebuilds the pool without a per-connection callback.
        /// </summary>
        public void Connect()
        {
            this.Connect(null);
        }

        /// <summary>
        /// onCreated receives each box index and its newly opened connection, once per connection,
        /// in index order from 0 to ConnectionCount minus 1.
        /// </summary>
        public void Connect(Action<int, TConnection> onCreated)
        {
            TraceSource.Enter();
            try
            {
                // Any previous pool is disposed first, so a second call to Connect replaces all
                // connections instead of adding to them.
                if (connectionPool != null)
                {
                    connectionPool.Dispose();
                }

                connectionPool = null;

                // Fetched once and used for every connection in this pool.
                var connectionStringBuilder = GetConnectionStringBuilder();

                // ConnectionCount, supplied by the subclass, fixes the pool size; with 0 the pool
                // is empty and IsValid stays false.
                var connections = new ConnectionBox<TConnection>[this.ConnectionCount];
                for (int i = 0; i < connections.Length; i++)
                {
                    connections[i] = new ConnectionBox<TConnection>();
                }

                // The pool is built from the empty boxes before any connection is opened; the loop
                // below fills those same box objects, so the pool reaches the connections through
                // them.
                this.connectionPool = new ConnectionPool<TConnection>(connections, this);

                TraceSource.TraceInformation($"Creating {this.ConnectionCount} connections");

                // Opening stops at the first failure, whose ConnectionHandlerException propagates
                // to the caller of Connect.
                for (int i = 0; i < connections.Length; i++)
                {
                    connections[i].Connection = this.CreateConnectionInternal(connectionStringBuilder);
                    onCreated?.Invoke(i, connections[i].Connection);
                }
            }
            finally
            {
                TraceSource.Exit();
            }
        }

        /// <summary>
        /// This and each instance operation below wrap their work in UseConnection, so each call
        /// takes one executor, runs the matching executor method on it and releases it when the
        /// call returns or throws.
        /// </summary>
        public T CreateCommand<T>(Command command, Func<TCommand, T> commandCallback)
        {
            return this.UseConnection<T>(e => e.CreateCommand(command, commandCallback));
        }

        public void CreateCommand(Command command, Action<TCommand> commandCallback)
        {
            UseConnection(e =>
            {
                e.CreateCommand(command, commandCallback);
            });
        }

        /// <summary>
        /// canContinue is passed through unchanged; this method only scopes the connection around
        /// the executor's ExecuteMap.
        /// </summary>
        public void ExecuteMap<TMappable>(Command command, Func<TMappable, bool> canContinue)
          where TMappable : Core.Mapper.IMappable, new()
        {
            this.UseConnection(e =>
            {
                e.ExecuteMap(command, canContinue);
            });
        }

        public TCollection ExecuteMap<TCollection, TMappable>(Command command, Func<TMappable, bool> canContinue)
          where TCollection : ICollection<TMappable>, new()
          where TMappable : Core.Mapper.IMappable, new()
        {
            return this.UseConnection(e =>
            {
                return e.ExecuteMap<TCollection, TMappable>(command, canContinue);
            });
        }

        #region ExecuteMapAll
        public List<TMappable> ExecuteMapAll<TMappable>(Command command)
          where TMappable : Core.Mapper.IMappable, new()
        {
            return this.UseConnection(e =>
            {
                return e.ExecuteMapAll<TMappable>(command);
            });
        }

        public TCollection ExecuteMapAll<TCollection, TMappable>(Command command)
          where TCollection : ICollection<TMappable>, new()
          where TMappable : Core.Mapper.IMappable, new()
        {
            return this.UseConnection(e =>
            {
                return e.ExecuteMapAll<TCollection, TMappable>(command);
            });
        }
        #endregion

        #region ExecuteMapSingle

        public TMappable ExecuteMapSingle<TMappable>(Command command)
          where TMappable : Core.Mapper.IMappable, new()
        {
            return this.UseConnection(e =>
            {
                return e.ExecuteMapSingle<TMappable>(command);
            });
        }
        #endregion

        public long ExecuteNonQuery(Command command)
        {
            return this.UseConnection(e => e.ExecuteNonQuery(command));
        }

        #region ExecuteReader

        /// <summary>
        /// Keep all work with the reader inside the callback, since the executor is disposed as
        /// soon as the callback returns.
        /// </summary>
        public T ExecuteReader<T>(Command command, Func<TDataReader, T> readerCallback)
        {
            return this.UseConnection(e => e.ExecuteReader(command, readerCallback));
        }

        public void ExecuteReader(Command command, Action<TDataReader> readerCallback)
        {
            this.UseConnection(e => e.ExecuteReader(command, readerCallback));
        }
        #endregion

        #region ExecuteScalar

        public T ExecuteScalar<T>(Command command)
        {
            return this.UseConnection(e => e.ExecuteScalar<T>(command));
        }

        public object ExecuteScalar(Command command)
        {
            return this.UseConnection(e => e.ExecuteScalar(command));
        }
        #endregion

        #region UseConnection
        /// <summary>
        /// Creates a command executor to supports automatically the disposing of its resources.
        /// </summary>
        /// <param name="useCallback">A callback that defines the context the created command executor can used in.</param>
        public void UseConnection(Action<ICommandExecutor<TConnection, TCommand, TDataReader, TTransaction>> useCallback)
        {
            // ToFunc turns the action into a function returning null, so this overload reuses the
            // generic one with its tracing and disposal.
            this.UseConnection<object>(useCallback.ToFunc());
        }

        public ICommandExecutor<TConnection, TCommand, TDataReader, TTransaction> UseConnection()
        {
            // Needs Connect to have run first, because the executor is drawn from connectionPool.
            return this.InternalCreateExecutor();
        }

        /// <summary>
        /// The using block disposes the executor even when the callback throws. The callback's
        /// result is computed first and returned after disposal, so a result that still reads
        /// through the executor, such as a lazy enumeration, would only be consumed after the
        /// executor is gone.
        /// </summary>
        public T UseConnection<T>(Func<ICommandExecutor<TConnection, TCommand, TDataReader, TTransaction>, T> useCallback)
        {
            TraceSource.Enter();

            try
            {
                using (var executor = this.UseConnection())
                {
                    return useCallback(executor);
                }
            }
            finally
            {
                TraceSource.Exit();
            }
        }
        #endregion

        #region UseTransaction

        public ITransactionCommandExecutor<TConnection, TCommand, TDataReader, TTransaction> UseTransaction(
          IsolationLevel isolationLevel = IsolationLevel.Unspecified,
          bool autoCommitOrRollback = true)
        {
            // The flags are handed to CreateTransactionExecutor, where subclasses can override how
            // the executor is built.
            return this.InternalCreateTransactionExecutor(isolationLevel, autoCommitOrRollback);
        }

        public void UseTransaction(
          Action<ITransactionCommandExecutor<TConnection, TCommand, TDataReader, TTransaction>> callback,
          IsolationLevel isolationLevel = IsolationLevel.Unspecified,
          bool autoCommitOrRollback = true)
        {
            TraceSource.Enter();
            try
            {
                using (var executor = this.UseTransaction(isolationLevel, autoCommitOrRollback))
                {
                    try
                    {
                        // The callback runs inside the using block, so the executor is disposed
                        // whether the callback succeeds or throws.
                        callback(executor);
                    }
                    catch (Exception)
                    {
                        // HasFailed is set before the using block disposes the executor, so
                        // disposal can tell a thrown callback from a completed one; the original
                        // exception is then rethrown unchanged.
                        executor.HasFailed = true;
                        throw;
                    }
                }
            }
            finally
            {
                TraceSource.Exit();
            }
        }
        #endregion
        #region ICommandExecutor

        /// <summary>
        /// The non-generic interface hands in callbacks typed for DbCommand and DbDataReader.
        /// Because Func and Action are contravariant in their argument, these callbacks are
        /// accepted directly by the provider-typed overloads.
        /// </summary>
        T ICommandExecutor.CreateCommand<T>(Command command, Func<DbCommand, T> commandCallback)
        {
            return this.CreateCommand (command, commandCallback);
        }

        void ICommandExecutor.CreateCommand(Command command, Action<DbCommand> commandCallback)
        {
            this.CreateCommand(command, commandCallback);
        }

        T ICommandExecutor.ExecuteReader<T>(Command command, Func<DbDataReader, T> readerCallback)
        {
            return this.ExecuteReader(command, readerCallback);
        }

        void ICommandExecutor.ExecuteReader(Command command, Action<DbDataReader> readerCallback)
        {
            this.ExecuteReader(command, readerCallback);
        }
        #endregion

        /// <summary>
        /// Lets event subscribers see the command first, then gives subclasses the same chance
        /// through the overridable hook.
        /// </summary>
        internal void InvokeOnCommandCreation(Command command, TCommand dbCommand)
        {
            this.CommandCreation?.Invoke(this, new CommandCreationEventArgs(command, dbCommand));

          // Virtual call
          this.OnCommandCreation(command, dbCommand);
        }

        /// <summary>
        /// Opens a fresh connection into the given box, using the builder returned by
        /// GetConnectionStringBuilder at that moment, and then calls OnConnectionRestored. A
        /// failure surfaces as ConnectionHandlerException from CreateConnectionInternal, and in
        /// that case the hook does not run.
        /// </summary>
        internal void RestoreConnection(ConnectionBox<TConnection> container)
        {
            TraceSource.Enter();

            try
            {
                var connectionStringBuilder = this.GetConnectionStringBuilder();

                container.Connection = this.CreateConnectionInternal(connectionStringBuilder);

                this.OnConnectionRestored(container);
            }
            finally
            {
                TraceSource.Exit();
            }
        }

        /// <summary>
        /// The default factory needs TConnection to have a public parameterless constructor; it
        /// sets the connection string from the builder and opens the connection. Overrides may
        /// return an unopened connection, because CreateConnectionInternal opens it if needed.
        /// </summary>
        protected virtual TConnection CreateConnection(TConnectionStringBuilder connectionStringBuilder)
        {
            var connection = (TConnection)Activator.CreateInstance(typeof(TConnection));

            connection.ConnectionString = connectionStringBuilder.ToString();

            try
            {
                connection.Open();
            }
            catch
            {
                // A connection that cannot be opened is released here; the caller never gets it.
                connection.Dispose();
                throw;
            }

            return connection;
        }

        /// <summary>
        /// The default executor is built without a transaction, with an unspecified isolation level
        /// and without automatic commit or rollback.
        /// </summary>
        protected virtual ICommandExecutor<TConnection, TCommand, TDataReader, TTransaction> CreateExecutor(ConnectionHandle<TConnection> handle)
        {
            return new CommandExecutor<TConnection, TCommand, TDataReader, TTransaction, TConnectionStringBuilder>(this, handle, false, IsolationLevel.Unspecified, false);
        }

        protected virtual ITransactionCommandExecutor<TConnection, TCommand, TDataReader, TTransaction> CreateTransactionExecutor(
          ConnectionHandle<TConnection> handle,
          IsolationLevel isolationLevel,
          bool autoCommitOrRollback)
        {
            // Same executor type as CreateExecutor, but with the transaction flag set and the
            // caller's isolation level and auto flag.
            return new CommandExecutor<TConnection, TCommand, TDataReader, TTransaction, TConnectionStringBuilder>(this, handle, true, isolationLevel, autoCommitOrRollback);
        }

        /// <summary>
        /// Called on each Connect and on each restore, so the subclass can supply current settings
        /// every time.
        /// </summary>
        protected abstract TConnectionStringBuilder GetConnectionStringBuilder();

        protected override void InternalDispose()
        {
            // Nulling the pool after disposing it makes IsValid false and FreeConnections throw
            // from then on.
            this.connectionPool?.Dispose();
            this.connectionPool = null;
        }

        /// <summary>
        /// Empty by default; subclasses can override it to adjust every provider command before it
        /// is used.
        /// </summary>
        protected virtual void OnCommandCreation(Command command, TCommand dbCommand)
        {

        }

        protected virtual void OnConnectionRestored(ConnectionBox<TConnection> container)
        {
        }

        /// <summary>
        /// Copies the connection string into a plain builder and removes the Password and Pwd keys,
        /// which match regardless of case, so the text placed in the exception leaves them out. For
        /// example, with the keys Server and Pwd only Server is left; a missing key is simply
        /// skipped.
        /// </summary>
        private static string GetConnectionStringWithoutPassword(TConnectionStringBuilder connectionStringBuilder)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionStringBuilder.ConnectionString };
            builder.Remove("Password");
            builder.Remove("Pwd");
            return builder.ToString();
        }

        private TConnection CreateConnectionInternal(TConnectionStringBuilder connectionStringBuilder)
        {
            // Stays null when CreateConnection itself throws, so the exception may carry no
            // connection.
            TConnection result = null;

            try
            {
                result = this.CreateConnection(connectionStringBuilder);

                // Covers overrides of CreateConnection that return a connection that is not yet
                // open.
                if (result.State != ConnectionState.Open)
                {
                    result.Open();
                }

                return result;
            }
            catch (Exception e)
            {
                // Any failure, including one from Open, is wrapped with the password-free
                // connection string in the command-text slot and no transaction.
                throw new ConnectionHandlerException(e, $"Can not create connect to {GetConnectionStringWithoutPassword(connectionStringBuilder)}", result, null);
            }
        }

        private ICommandExecutor<TConnection, TCommand, TDataReader, TTransaction> InternalCreateExecutor()
        {
            // Throws if Connect has not run, because connectionPool is still null then.
            var connectionHandle = this.connectionPool.Get();
            try
            {
                return this.CreateExecutor(connectionHandle);
            }
            catch
            {
                // If building the executor fails, the handle is disposed here, because no executor
                // exists to own it; the null check covers a pool that returns no handle.
                connectionHandle?.Dispose();

                throw;
            }
        }

        private ITransactionCommandExecutor<TConnection, TCommand, TDataReader, TTransaction> InternalCreateTransactionExecutor(
          IsolationLevel isolationLevel,
          bool autoCommitOrRollback)
        {
            // Same borrowing and cleanup rule as InternalCreateExecutor, for the transaction
            // variant.
            var connectionHandle = this.connectionPool.Get();

            try
            {
                return this.CreateTransactionExecutor(connectionHandle, isolationLevel, autoCommitOrRollback);
            }
            catch
            {
                connectionHandle?.Dispose();

                throw;
            }
        }

    }

    /// <summary>
    /// Holds the provider-independent part: the current base handler, pool sizing, the shared trace
    /// source, the free-count event and a dispose-once pattern that derived classes complete
    /// through InternalDispose.
    /// </summary>
    public abstract class ConnectionHandler : IDisposable
    {
        private static ConnectionHandler _CurrentBaseHandler;

        private bool isDisposed;

        protected ConnectionHandler(bool setCurrent = true)
        {
            if (setCurrent)
            {
                CurrentBaseHandler = this;
            }
        }

        /// <summary>
        /// The finalizer passes true, so GC.SuppressFinalize is skipped; the isDisposed guard still
        /// limits InternalDispose to one run.
        /// </summary>
        ~ConnectionHandler()
        {
            Dispose(true);
        }

        public abstract int ConnectionCount { get; }

        /// <summary>
        /// 3 unless a subclass overrides it.
        /// </summary>
        public virtual int TryRestoreCount { get; } = 3;

        public static ConnectionHandler CurrentBaseHandler
        {
            get => _CurrentBaseHandler ?? throw new InvalidOperationException("Current not set! Create a instance of ConnectionHandler first!");
            set
            {
                _CurrentBaseHandler = value;
            }
        }

        public static bool CurrentBaseHandlerIsValid => _CurrentBaseHandler?.IsValid ?? false;

        /// <summary>
        /// One trace source shared by every handler instance and every set of type arguments.
        /// </summary>
        public static TraceSource TraceSource { get; } = new TraceSource("ConnectionHandler");

        /// <summary>
        /// Returns the count of free connections.
        /// </summary>
        public abstract int FreeConnections { get; }

        public abstract bool IsValid { get; }

        /// <summary>
        /// Raised by the pool after a handle is initialized or released; subscribers can re-read
        /// FreeConnections.
        /// </summary>
        public event EventHandler FreeConnectionCountChangedEvent;

        public virtual Core.Mapper.MapConversionFlags MapperFlags => Core.Mapper.MapConversionFlags.None;

        public void Dispose()
        {
            // Passes false, meaning not called from the finalizer, so finalization is suppressed
            // after cleanup.
            this.Dispose(false);
        }

        internal void RaiseFreeConnectionCountChangedEvent()
        {
            this.FreeConnectionCountChangedEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Does the actual disposing of resources and marks the instance as dispose.
        /// </summary>
        /// <param name="calledByDeconstructor">True, if the method was called by the deconstructor.</param>
        private void Dispose(bool calledByDeconstructor)
        {
            // Repeated calls return here, so InternalDispose runs at most once.
            if (this.isDisposed)
            {
                return;
            }

            // The flag is set before InternalDispose runs, so if InternalDispose throws, a later
            // call does not try again.
            this.isDisposed = true;

            this.InternalDispose();

            if (!calledByDeconstructor)
            {
                GC.SuppressFinalize(this);
            }
        }

        protected abstract void InternalDispose();
    }
}
