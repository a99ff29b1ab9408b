/*
 * Joins IName and IValueReadOnly into one interface, with a covariant typed form.
 */
namespace de.BrileTia.Core
{
    public interface INameAndValue : IName, IValueReadOnly
    {
    }

    public interface INameAndValue<out T> : INameAndValue, IValueReadOnly<T>
    {
    }
}
