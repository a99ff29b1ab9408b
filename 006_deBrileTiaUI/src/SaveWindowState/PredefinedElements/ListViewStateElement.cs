/*
 * Holds a list view's saved column layout as a list of columns, each with a key and a width
 * written as XML attributes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace de.BrileTia.UI.SaveWindowState.PredefinedElements
{

	[System.Serializable]
	public class ListViewStateElement : StateElement
	{
		/// <summary>
		/// XmlSerializer fills a get-only list by adding items to it on deserialization.
		/// </summary>
		public List<ListViewElementColumn> Columns { get; } = new List<ListViewElementColumn>();
	}

	[Serializable]
	[DebuggerDisplay("{" + nameof(Key) + "}: {" + nameof(Width) + "}")]
	public sealed class ListViewElementColumn
	{
		[XmlAttribute]
		public string Key { get; set; }

		[XmlAttribute]
		public double Width { get; set; }
	}
}
