/*
 * Lends a DbConnection to a callback; the generic overload returns the callback's result.
 */
#region
using System;
using System.Data.Common;
#endregion

namespace de.BrileTia.Data {
    public interface IRawConnectionProvider {
        T UseRawConnection<T>(Func<DbConnection, T> callback);

        void UseRawConnection(Action<DbConnection> callback);
    }
}
