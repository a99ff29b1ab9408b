/*
 * Event delegates with a typed source, carrying plain, typed EventArgs or LSGenericEventArgs
 * payloads.
 */
using System;

namespace de.BrileTia.Core
{
	public delegate void LSEventHandler<TSource>(TSource source, EventArgs e);

	public delegate void LSEventHandler<TSource, TArg>(TSource source, TArg e)
		where TArg : EventArgs;

	public delegate void LSValueEventHandler<TSource, TValue>(TSource source, LSGenericEventArgs<TValue> e);
}
