/*
 * Stores one nullable flag per element: Get copies the element's flag into a
 * BoolValueStateElement, and Restore writes the stored flag back through SetValue.
 */
using System;
using System.Windows;
using System.Xml.Serialization;

namespace de.BrileTia.UI.SaveWindowState.PredefinedElements
{
	[Serializable]
	public sealed class BoolValueStateElement : StateElement
	{
		/// <summary>
		/// IsNullable writes a null value as an explicit nil element.
		/// </summary>
		[XmlElement(IsNullable = true)]
		public bool? Value { get; set; }
	}

	/// <summary>
	/// Saves one nullable flag of an element.
	/// </summary>
	public abstract class BoolValueStateHandler<T> : FrameworkElementHandlerBase<T, BoolValueStateElement>
		where T : FrameworkElement
	{
		protected abstract bool? GetValue(T obj);

		protected abstract void SetValue(T obj, bool? value);

		protected override BoolValueStateElement Get(T obj) => new BoolValueStateElement { Value = GetValue(obj) };

		protected override void Restore(T obj, BoolValueStateElement data) => SetValue(obj, data.Value);
	}
}
