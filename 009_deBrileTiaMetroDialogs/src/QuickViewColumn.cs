using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using de.BrileTia.Core;

namespace de.BrileTia.Metro.Dialogs
{
    /// <summary>
    /// Position of a property's column in a <see cref="TableResultDialog{T}"/>, lowest first;
    /// columns without one follow in declaration order.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class QuickViewOrderAttribute : Attribute
    {
        public QuickViewOrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; }
    }

    /// <summary>
    /// Leaves a property out of a <see cref="TableResultDialog{T}"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
    public sealed class QUickViewHideAttribute : Attribute
    {
    }

    /// <summary>
    /// One column of a <see cref="TableResultDialog{T}"/>: a public property, captioned by its
    /// <see cref="LSDescriptionAttribute"/> or else its name.
    /// </summary>
    internal sealed class QuickViewColumn
    {
        private QuickViewColumn(PropertyInfo property, bool isReadOnly)
        {
            Property = property;
            Caption = property.GetCustomAttribute<LSDescriptionAttribute>()?.Description ?? property.Name;
            IsReadOnly = isReadOnly;
        }

        public string Caption { get; }

        /// <summary>
        /// Only the columns named in the editable set, and only when they can be written.
        /// </summary>
        public bool IsReadOnly { get; }

        public PropertyInfo Property { get; }

        public static IReadOnlyList<QuickViewColumn> For(Type type, ICollection<string> editableColumns)
        {
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                       .Where(p => p.CanRead && p.GetIndexParameters().Length == 0 && p.GetCustomAttribute<QUickViewHideAttribute>() == null)
                       .Select((p, index) => new { Property = p, Index = index, Order = p.GetCustomAttribute<QuickViewOrderAttribute>()?.Order })
                       .OrderBy(p => p.Order == null)
                       .ThenBy(p => p.Order ?? p.Index)
                       .Select(p => new QuickViewColumn(p.Property, !(p.Property.CanWrite && p.Property.GetSetMethod() != null && editableColumns.Contains(p.Property.Name))))
                       .ToList();
        }
    }
}
