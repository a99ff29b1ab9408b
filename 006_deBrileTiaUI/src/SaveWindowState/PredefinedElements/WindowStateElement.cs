/*
 * Plain data holder for a window's position, size and WindowState, each written as an XML
 * attribute.
 */
using System.Windows;
using System.Xml.Serialization;

namespace de.BrileTia.UI.SaveWindowState.PredefinedElements
{
	[System.Serializable]
	public sealed class WindowStateElement : StateElement
	{
		[XmlAttribute]
		public double Height { get; set; }

		[XmlAttribute]
		public double Left { get; set; }

		[XmlAttribute]
		public double Top { get; set; }

		[XmlAttribute]
		public double Width { get; set; }

		[XmlAttribute]
		public WindowState WindowState { get; set; }
	}
}
