/*
 * Narrows the raw-connection callbacks to one DbConnection subclass, so callers get the provider's
 * own connection type.
 */
#region
using System;
using System.Data.Common;
#endregion

namespace de.BrileTia.Data {
    public interface IRawConnectionProvider<TConnection> : IRawConnectionProvider where TConnection : DbConnection {
        void UseRawConnection(Action<TConnection> callback);

        T UseRawConnection<T>(Func<TConnection, T> callback);
    }
}
