/*
 * Adapts an action to a function that runs it and returns null.
 */
namespace de.BrileTia.Data
{
    using System;

    static class Helpers
    {
        public static Func<T, object> ToFunc<T>(this Action<T> act)
        {
            return (t) =>
            {
                act(t);

                return null;
            };
        }
    }
}
