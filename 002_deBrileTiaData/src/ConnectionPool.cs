/*
 * Specializes the generic pool for connection boxes and handles and ties it to one handler so that
 * pool activity can be announced. It supplies new handle objects to the base pool. After the base
 * class has handled a handle being initialized or released, it raises the handler's
 * FreeConnectionCountChangedEvent so subscribers can re-read FreeConnections.
 */
namespace de.BrileTia.Data
{
    using Core.Collection;
    using System.Collections.Generic;
    using System.Data.Common;

    internal sealed class ConnectionPool<TConnection> : Pool<ConnectionBox<TConnection>, ConnectionHandle<TConnection>>
      where TConnection : DbConnection
    {
        /// <summary>
        /// Typed as the non-generic base, since only the event-raising method is needed here.
        /// </summary>
        private readonly ConnectionHandler connectionHandler;


        public ConnectionPool(IEnumerable<ConnectionBox<TConnection>> connections, ConnectionHandler connectionHandler)
          : base(connections)
        {
            this.connectionHandler = connectionHandler;
        }

        protected override ConnectionHandle<TConnection> GetPoolItemHandleInstance()
        {
            return new ConnectionHandle<TConnection>();
        }

        protected override void OnPoolItemHandleInitialized(ConnectionHandle<TConnection> itemHandle)
        {
            base.OnPoolItemHandleInitialized(itemHandle);

            this.connectionHandler.RaiseFreeConnectionCountChangedEvent();
        }

        protected override void OnPoolItemHandleReleased(ConnectionBox<TConnection> item, ReleaseActionType releaseActionType)
        {
            base.OnPoolItemHandleReleased(item, releaseActionType);

            this.connectionHandler.RaiseFreeConnectionCountChangedEvent();
        }
    }
}
