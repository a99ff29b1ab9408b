/*
 * Value interfaces that are read-only or settable, untyped or typed; each derived Value hides the
 * base one with new.
 */
namespace de.BrileTia.Core
{
    public interface IValue : IValueReadOnly
    {
        new object Value { get; set; }
    }

	public interface IValueReadOnly
	{
        object Value { get; }
	}

	public interface IValueReadOnly<out T> : IValueReadOnly
	{
		new T Value { get; }
	}

	public interface IValue<T> : IValue, IValueReadOnly, IValueReadOnly<T>
	{
		new T Value { get; set; }
	}
}
