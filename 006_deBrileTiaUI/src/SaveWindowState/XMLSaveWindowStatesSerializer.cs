/*
 * Reads and writes a StateObject as XML. Extra types known to the serializer come from the global
 * set, the registered handler types and an overridable hook, merged without duplicates.
 * Serializers are cached in a static dictionary under a lock. The key is built from the sorted
 * type names, so equal type sets share one instance across all serializer objects.
 */
using de.BrileTia.Core;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace de.BrileTia.UI.SaveWindowState
{
	public class XMLSaveWindowStatesSerializer : ISaveWindowStatesSerializer
	{
		/// <inheritdoc />
		public string FileExtension => ".xml";

		/// <inheritdoc />
		public StateObject Deserialize(Stream stream)
		{
			var serializer = this.GetSerializer();
			var result = serializer.Deserialize(stream);
			return (StateObject)result;
		}

		/// <inheritdoc />
		public void Serialize(Stream stream, StateObject states)
		{
			var serializer = this.GetSerializer();
			serializer.Serialize(stream, states);
		}

		/// <summary>
		/// Subclasses add their own state types here; null adds nothing.
		/// </summary>
		protected virtual IEnumerable<Type> GetAdditionalTypes() => null;

		/// <summary>
		/// A serializer built with extra types makes an assembly that is never unloaded, so one is
		/// kept per set of types.
		/// </summary>
		private XmlSerializer GetSerializer()
		{
			var types = this.GetAdditionalTypesAsArray();
			// Sorting makes the key independent of set order, so {A,B} and {B,A} hit the same
			// entry.
			var key = string.Join(";", types.Select(t => t.AssemblyQualifiedName).OrderBy(n => n));
			// The cache is static and shared by all instances, so access is locked.
			lock (Serializers)
			{
				if (!Serializers.TryGetValue(key, out var serializer))
				{
					Serializers[key] = serializer = new XmlSerializer(typeof(StateObject), types);
				}
				return serializer;
			}
		}

		private static readonly Dictionary<string, XmlSerializer> Serializers = new Dictionary<string, XmlSerializer>();

		private Type[] GetAdditionalTypesAsArray()
		{
			// The set drops types listed by more than one source.
			var types = new HashSet<Type>();
			types.AddRange(XMLSaveWindowStatesSerializer.GlobalAdditionalTypes);
			types.AddRange(SaveWindowStates.GetRegisteredStateElementHandlerTypes());
			var aat = this.GetAdditionalTypes();
			if (aat != null)
			{
				types.AddRange(aat);
			}

			return types.ToArray();

		}
		/// <summary>
		/// Static and shared; adding a type changes the key, so the next call builds a new
		/// serializer.
		/// </summary>
		public static HashSet<Type> GlobalAdditionalTypes { get; } = new HashSet<Type>();
	}
}
