/*
 * Reports a connection that could not be restored, giving the number of tries and the cause.
 */
namespace de.BrileTia.Data
{
    using System;

    public class ConnectionRestoreException : Exception
    {
        public ConnectionRestoreException(Exception innerException, int tries)
          : base(string.Format("'Connection could not be restored after {0} tries", tries), innerException)
        {

        }
    }
}
