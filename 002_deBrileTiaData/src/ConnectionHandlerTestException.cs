/*
 * Exception with a fixed message, created only inside this assembly.
 */
namespace de.BrileTia.Data
{
    using System;

    public class ConnectionHandlerTestException : Exception
    {
        internal ConnectionHandlerTestException()
        {

        }

        public override string Message => "Test Error!";
    }
}
