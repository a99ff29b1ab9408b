/*
 * An event delegate with an object source and an LSGenericEventArgs<TValue> payload.
 */
namespace de.BrileTia.Core
{
    public delegate void ValueEventHandler<TValue>(object source, LSGenericEventArgs<TValue> e);
}
