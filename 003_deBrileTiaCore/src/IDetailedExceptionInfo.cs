using System;

namespace de.BrileTia.Core
{
    /// <summary>
    /// Defines how detailed exception information is provided
    /// </summary>
	public interface IDetailedExceptionInfo
	{
        /// <summary>
        /// Exception type this formatter handles, with its string conversion.
        /// </summary>
        Type ExceptionType
        {
            get;
        }
        string ExceptionToString(Exception ex);
	}
}
