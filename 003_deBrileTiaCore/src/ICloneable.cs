/*
 * Typed ICloneable whose Clone returns T, hiding the Clone that returns object.
 */
using System;

namespace de.BrileTia.Core
{
	public interface ICloneable<out T> : ICloneable
    {
        new T Clone();
    }
}
