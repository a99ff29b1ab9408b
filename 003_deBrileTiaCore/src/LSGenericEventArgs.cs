using System;

namespace de.BrileTia.Core
{
    /// <summary>
    /// Event arguments carrying one value of <typeparamref name="T"/>.
    /// </summary>
    public class LSGenericEventArgs<T> : EventArgs
    {
        public LSGenericEventArgs(T value)
        {
            Value = value;
        }

        public T Value { get; }

        public static implicit operator LSGenericEventArgs<T>(T value) => new LSGenericEventArgs<T>(value);
    }
}
