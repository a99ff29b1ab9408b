using System;
using System.Reflection;

namespace de.BrileTia.Core
{
    /// <summary>
    /// Display text of an enum member, a property or a type.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = true, AllowMultiple = false)]
    public class LSDescriptionAttribute : Attribute, IDescription
    {
        public LSDescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; }
    }

    public static class EnumExtension
    {
        /// <summary>
        /// The member's <see cref="LSDescriptionAttribute"/> text; without one the member name, or
        /// null when <paramref name="nameIfMissing"/> is false.
        /// </summary>
        public static string GetDescription(this Enum value, bool nameIfMissing = true)
        {
            if (value == null) { return null; }
            var name = value.ToString();
            var attribute = value.GetType().GetField(name)?.GetCustomAttribute<LSDescriptionAttribute>();
            return attribute?.Description ?? (nameIfMissing ? name : null);
        }
    }
}
