using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Xml.Serialization;

namespace de.BrileTia.UI.SaveWindowState
{
	/// <summary>
	/// The saved state of one element of a window; <see cref="Key"/> names the element.
	/// </summary>
	[Serializable]
	public abstract class StateElement
	{
		[XmlAttribute]
		public string Key { get; set; }
	}

	/// <summary>
	/// Everything saved for one window: its element states and data the dialog adds itself.
	/// </summary>
	[Serializable]
	[XmlRoot("WindowStates")]
	public class StateObject
	{
		public List<StateElement> Elements { get; } = new List<StateElement>();

		/// <summary>
		/// Data of the dialog's own; its type must be known to the serializer.
		/// </summary>
		public object Additional { get; set; }
	}

	/// <summary>
	/// Reads and restores the state of one kind of element.
	/// </summary>
	public interface IStateElementHandler
	{
		/// <summary>
		/// The <see cref="StateElement"/> type this handler writes.
		/// </summary>
		Type StateElementType { get; }

		/// <summary>
		/// The element type this handler handles.
		/// </summary>
		Type TargetType { get; }

		/// <summary>
		/// Further state element types the handler writes, or null.
		/// </summary>
		IEnumerable<Type> GetAllChildStateElementTypes();

		StateElement Get(DependencyObject obj);

		string GetID(DependencyObject item);

		void Restore(DependencyObject obj, StateElement data);
	}

	public interface ISaveWindowStatesSerializer
	{
		/// <summary>
		/// Extension of the state files, with the dot.
		/// </summary>
		string FileExtension { get; }

		StateObject Deserialize(Stream stream);

		void Serialize(Stream stream, StateObject states);
	}

	/// <summary>
	/// Registers a state element handler of this assembly with <see cref="SaveWindowStates"/>;
	/// the handler type needs a parameterless constructor, which may be internal.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public sealed class StateElementHandlerAttribute : Attribute
	{
		public StateElementHandlerAttribute(Type handlerType)
		{
			HandlerType = handlerType;
		}

		public Type HandlerType { get; }
	}
}
