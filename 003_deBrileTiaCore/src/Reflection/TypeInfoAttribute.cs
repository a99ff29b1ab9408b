using System;
using System.Reflection;

namespace de.BrileTia.Core.Reflection
{
    public interface ITypeInfo
    {
        string Name { get; }
    }

    /// <summary>
    /// Names a type for the objects that describe themselves through <see cref="IHaveTypeInfo"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false, AllowMultiple = false)]
    public class TypeInfoAttribute : Attribute, ITypeInfo
    {
        public TypeInfoAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// The attribute on <paramref name="type"/>; without one it throws, gives a default named
        /// after the type, or null, as <paramref name="errorHandling"/> says.
        /// </summary>
        public static ITypeInfo GetInfo(Type type, ErrorHandling errorHandling)
        {
            var info = type.GetCustomAttribute<TypeInfoAttribute>();
            if (info != null)
            {
                return info;
            }
            switch (errorHandling)
            {
                case ErrorHandling.Default:
                    return new TypeInfoAttribute(type.Name);
                case ErrorHandling.Null:
                    return null;
                default:
                    throw new InvalidOperationException($"{type} has no {nameof(TypeInfoAttribute)}!");
            }
        }
    }
}
