/*
 * Provider-neutral contract for running a Command: building a DbCommand, reading rows through a
 * DbDataReader callback, executing non-queries and scalars, and mapping results into IMappable
 * objects that the executor can create through their parameterless constructors. Implementers also
 * hold disposable resources, since the contract extends IDisposable.
 */
#region
using System;
using System.Collections.Generic;
using System.Data.Common;
using de.BrileTia.Core.Mapper;
#endregion

namespace de.BrileTia.Data {
    public interface ICommandExecutor : IDisposable {
        T CreateCommand<T>(Command command, Func<DbCommand, T> commandCallback);

        void CreateCommand(Command command, Action<DbCommand> commandCallback);

        void ExecuteMap<TMappable>(Command command, Func<TMappable, bool> canContinue) where TMappable : IMappable, new();

        /// <summary>
        /// The collection type needs a parameterless constructor so the executor can create the
        /// result collection itself.
        /// </summary>
        TCollection ExecuteMap<TCollection, TMappable>(Command command, Func<TMappable, bool> canContinue)
            where TMappable : IMappable, new()
            where TCollection : ICollection<TMappable>, new();

        List<TMappable> ExecuteMapAll<TMappable>(Command command) where TMappable : IMappable, new();

        TCollection ExecuteMapAll<TCollection, TMappable>(Command command)
            where TMappable : IMappable, new()
            where TCollection : ICollection<TMappable>, new();

        TMappable ExecuteMapSingle<TMappable>(Command command) where TMappable : IMappable, new();

        long ExecuteNonQuery(Command command);

        T ExecuteReader<T>(Command command, Func<DbDataReader, T> readerCallback);

        void ExecuteReader(Command command, Action<DbDataReader> readerCallback);

        /// <summary>
        /// The generic overload lets the caller name the result type; the object overload returns
        /// it untyped.
        /// </summary>
        T ExecuteScalar<T>(Command command);

        object ExecuteScalar(Command command);
    }
}
