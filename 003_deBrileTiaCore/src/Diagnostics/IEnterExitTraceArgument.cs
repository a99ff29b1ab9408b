/*
 * A trace argument that exposes a read-only value together with its Type.
 */
using System;

namespace de.BrileTia.Core.Diagnostics
{
	interface IEnterExitTraceArgument: IValueReadOnly
	{
		Type Type { get; }
	}
}
