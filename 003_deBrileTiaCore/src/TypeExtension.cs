using System;

namespace de.BrileTia.Core
{
    public static class TypeExtension
    {
        /// <summary>
        /// A new instance of <paramref name="type"/> through its parameterless constructor, as
        /// <typeparamref name="T"/>.
        /// </summary>
        public static T CreateInstance<T>(Type type)
        {
            return (T)Activator.CreateInstance(type);
        }
    }
}
