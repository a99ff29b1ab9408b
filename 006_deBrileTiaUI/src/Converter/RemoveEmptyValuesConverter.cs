/*
 * Filters a bound list or array into a new collection. By default it drops items equal to Equals,
 * which is null unless set; with IsNot off it keeps only those items instead. Equals is first
 * converted to EqualsType and cached in InternalEquals.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using de.BrileTia.Core;

namespace de.BrileTia.UI.Converter
{
    public class RemoveEmptyValuesConverter : LSValueConverter<RemoveEmptyValuesConverter>, de.BrileTia.Core.IIsNot
    {
        #region INTERFACE IIsNot

        public bool IsNot { get; set; } = true;

        #endregion

        public object? Equals { get; set; }
        public Type? EqualsType { get; set; }

        private object? _InternalEquals;
        private object? InternalEquals
        {
            get
            {
                // Cached after the first non-null result, so later changes to Equals or EqualsType
                // have no effect. Without EqualsType, a string "0" never equals a boxed int 0, so
                // nothing is removed.
                if (_InternalEquals == null && Equals != null)
                {
                    if (EqualsType != null)
                    {
                        _InternalEquals = System.Convert.ChangeType(Equals, EqualsType);
                    }
                    else
                    {
                        _InternalEquals = Equals;
                    }
                }
                return _InternalEquals;
            }
        }
        public override object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value == null) { return null; }
            IEnumerator enumerator = (value as IEnumerable)!.GetEnumerator();
            IList? list = null;
            var type = value.GetType();
            var subType = type;
            bool isArray = type.IsArray;
            if (isArray)
            {
                subType = typeof(System.Collections.Generic.List<>).MakeGenericType(type.GetElementType()!);
            }
            else if (type.IsGenericType)
            {
                // A generic input is filled into a List of its first type argument.
                subType = typeof(System.Collections.Generic.List<>).MakeGenericType(type.GetGenericArguments()[0]);
            }
            // Any other non-generic list is rebuilt as a new instance of its own type; input that
            // is neither an array nor an IList throws InvalidCastException.
            if (value.IsCompatibleTo(typeof(IList)) | isArray)
            {
                list = (System.Collections.IList)Activator.CreateInstance(subType)!;
            }
            else
            {
                throw new InvalidCastException();
            }

            while (enumerator.MoveNext())
            {
                // Null items compare equal to a null Equals, so they are removed by default.
                bool ret = object.Equals(enumerator.Current, InternalEquals);
                if (IsNot) { ret = !ret; }
                if (ret)
                {
                    list.Add(enumerator.Current);
                }
            }
            // Arrays are gathered in a List and then copied into a new array of the same element
            // type; int[] {1, 0, 2} with Equals "0" and EqualsType int gives {1, 2}.
            if (isArray)
            {
                var array = Array.CreateInstance(type.GetElementType()!, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            return list;
        }
    }
}
