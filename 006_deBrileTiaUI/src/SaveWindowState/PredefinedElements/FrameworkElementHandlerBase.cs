/*
 * Adapts typed get and restore logic for one WPF element type and one state type to the untyped
 * IStateElementHandler interface. The explicit interface members test the runtime types with
 * pattern matching. On a mismatch they return null or do nothing, so a handler passed the wrong
 * element or data is skipped without an exception. IDs default to the element's Name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace de.BrileTia.UI.SaveWindowState.PredefinedElements
{
	public abstract class FrameworkElementHandlerBase<TFrameworkElement, TStateElement> : IStateElementHandler
		where TFrameworkElement : FrameworkElement
		where TStateElement : StateElement
	{

		/// <summary>
		/// Gets the state for the given object.
		/// </summary>
		/// <param name="obj">The object to obtain the state of.</param>

		protected abstract TStateElement Get(TFrameworkElement obj);
		protected abstract void Restore(TFrameworkElement obj, TStateElement data);
		#region IStateElementHandler
		public Type StateElementType => typeof(TStateElement);

		public Type TargetType => typeof(TFrameworkElement);

		/// <summary>
		/// Default of null adds no child state types; subclasses may override this.
		/// </summary>
		public virtual IEnumerable<Type> GetAllChildStateElementTypes() => null;

		StateElement IStateElementHandler.Get(DependencyObject obj) => !(obj is TFrameworkElement cast) ? null : this.Get(cast);

		string IStateElementHandler.GetID(DependencyObject item) => !(item is TFrameworkElement cast) ? null : this.GetID(cast);
		void IStateElementHandler.Restore(DependencyObject obj, StateElement data)
		{
			// Elements of another type are ignored rather than raising an error.
			if (!(obj is TFrameworkElement castElement))
			{ return; }

			// Data of another state type is also ignored, so no cast can fail here.
			if (!(data is TStateElement castData))
			{ return; }

			this.Restore(castElement, castData);
		}

		#endregion

		/// <summary>
		/// Returns an unique ID for the given FrameworkElement
		/// </summary>
		protected virtual string GetID(TFrameworkElement item)
		{
			if (item == null) throw new ArgumentNullException(nameof(item));
			var result = item.Name;
			// Only a null Name throws; the Name is returned unchanged as the ID.
			if (result == null)
				throw new InvalidOperationException($"The FrameworkElement {item.GetType()} does not define a valid name! {typeof(FrameworkElement)}.{nameof(FrameworkElement.Name)} is null!");

			return result;
		}
	}
}
