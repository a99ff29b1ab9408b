using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using de.BrileTia.Core;
using de.BrileTia.Core.IO;
using de.BrileTia.UI.SaveWindowState.PredefinedElements;

[assembly: de.BrileTia.UI.SaveWindowState.StateElementHandler(typeof(WindowStateHandler))]
[assembly: de.BrileTia.UI.SaveWindowState.StateElementHandler(typeof(TabControlStateHandler))]
[assembly: de.BrileTia.UI.SaveWindowState.StateElementHandler(typeof(ToggleButtonStateHandler))]

namespace de.BrileTia.UI.SaveWindowState
{
	/// <summary>
	/// Saves the state of a window's elements when it closes and restores it when it is loaded
	/// again, one file per dialog in <see cref="ForceDirectory"/>. The handlers come from the
	/// <see cref="StateElementHandlerAttribute"/>s of the loaded assemblies.
	/// </summary>
	public sealed class SaveWindowStates
	{
		private static readonly List<IStateElementHandler> handlers = new List<IStateElementHandler>();
		private static readonly HashSet<Assembly> scannedAssemblies = new HashSet<Assembly>();
		private static readonly ConditionalWeakTable<object, SaveWindowStates> instances = new ConditionalWeakTable<object, SaveWindowStates>();

		private SaveWindowStates(string windowTypeName)
		{
			WindowTypeName = windowTypeName;
		}

		public event LSEventHandler<SaveWindowStates, LSGenericEventArgs<object>> AdditionalDataLoadedEvent;
		public event LSEventHandler<SaveWindowStates, LSGenericEventArgs<StateObject>> PreviewSaveEvent;

		/// <summary>
		/// The folder of the state files; without it, the maker's settings folder.
		/// </summary>
		public static string ForceDirectory { get; set; }

		public static ISaveWindowStatesSerializer Serializer { get; set; } = new XMLSaveWindowStatesSerializer();

		/// <summary>
		/// Name parts of the state file after the window's type, such as the dialog and its
		/// subject.
		/// </summary>
		public object[] FileNameAttributes { get; set; }

		private string FileName
		{
			get
			{
				var parts = new[] { WindowTypeName }.Concat((FileNameAttributes ?? new object[0]).Select(a => a?.ToString()));
				var name = string.Join("_", parts.Where(p => !string.IsNullOrEmpty(p)));
				foreach (var c in Path.GetInvalidFileNameChars())
				{
					name = name.Replace(c, '_');
				}
				return Path.Combine(ForceDirectory ?? LSPath.SettingsDirectory, name + Serializer.FileExtension);
			}
		}

		private string WindowTypeName { get; }

		/// <summary>
		/// The element types of the registered handlers, which the serializer must know.
		/// </summary>
		public static IEnumerable<Type> GetRegisteredStateElementHandlerTypes()
		{
			RegisterHandlersOfLoadedAssemblies();
			lock (handlers)
			{
				return handlers.SelectMany(h => new[] { h.StateElementType }.Concat(h.GetAllChildStateElementTypes() ?? Enumerable.Empty<Type>()))
							   .Distinct()
							   .ToList();
			}
		}

		/// <summary>
		/// The states of <paramref name="window"/>; with <paramref name="create"/> they are created
		/// and attached to its Loaded and Closed events when missing, otherwise null is returned.
		/// </summary>
		public static SaveWindowStates GetSaveWindowStates(Window window, bool create)
		{
			if (instances.TryGetValue(window, out var existing) || !create)
			{
				return existing;
			}
			var states = new SaveWindowStates(window.GetType().FullName);
			instances.Add(window, states);
			window.Loaded += (s, e) => states.Restore(window);
			window.Closed += (s, e) => states.Save(window);
			return states;
		}

		/// <summary>
		/// Registers the handlers named by the attributes of the assemblies loaded so far.
		/// </summary>
		private static void RegisterHandlersOfLoadedAssemblies()
		{
			lock (handlers)
			{
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (!scannedAssemblies.Add(assembly) || assembly.IsDynamic)
					{
						continue;
					}
					try
					{
						foreach (var attribute in assembly.GetCustomAttributes<StateElementHandlerAttribute>())
						{
							handlers.Add((IStateElementHandler)Activator.CreateInstance(attribute.HandlerType, nonPublic: true));
						}
					}
					catch (Exception ex)
					{
						System.Diagnostics.Trace.TraceWarning("State element handlers of " + assembly.FullName + " not loadable: " + ex.ToDetailedString());
					}
				}
			}
		}

		private static IEnumerable<KeyValuePair<string, Tuple<IStateElementHandler, DependencyObject>>> GetElements(Window window)
		{
			RegisterHandlersOfLoadedAssemblies();
			IStateElementHandler[] registered;
			lock (handlers)
			{
				registered = handlers.ToArray();
			}
			var seen = new HashSet<string>();
			var pending = new Stack<DependencyObject>();
			pending.Push(window);
			while (pending.Count > 0)
			{
				var element = pending.Pop();
				foreach (var handler in registered.Where(h => h.TargetType.IsInstanceOfType(element)))
				{
					var id = handler.GetID(element);
					// Only the window may go without a name; unnamed inner elements are skipped.
					if (id == null || (id.Length == 0 && element != window))
					{
						continue;
					}
					var key = handler.StateElementType.Name + "/" + id;
					if (seen.Add(key))
					{
						yield return new KeyValuePair<string, Tuple<IStateElementHandler, DependencyObject>>(key, Tuple.Create(handler, element));
					}
				}
				foreach (var child in LogicalTreeHelper.GetChildren(element).OfType<DependencyObject>().Reverse())
				{
					pending.Push(child);
				}
			}
		}

		private void Restore(Window window)
		{
			var file = FileName;
			if (!File.Exists(file))
			{
				return;
			}
			StateObject stateObject;
			try
			{
				using (var stream = File.OpenRead(file))
				{
					stateObject = Serializer.Deserialize(stream);
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.TraceWarning("Window states of " + file + " not readable: " + ex.ToDetailedString());
				return;
			}

			var saved = stateObject.Elements.Where(e => e?.Key != null).GroupBy(e => e.Key).ToDictionary(g => g.Key, g => g.First());
			foreach (var element in GetElements(window))
			{
				if (saved.TryGetValue(element.Key, out var data) && element.Value.Item1.StateElementType.IsInstanceOfType(data))
				{
					element.Value.Item1.Restore(element.Value.Item2, data);
				}
			}
			AdditionalDataLoadedEvent?.Invoke(this, new LSGenericEventArgs<object>(stateObject.Additional));
		}

		private void Save(Window window)
		{
			var stateObject = new StateObject();
			foreach (var element in GetElements(window))
			{
				var data = element.Value.Item1.Get(element.Value.Item2);
				if (data != null)
				{
					data.Key = element.Key;
					stateObject.Elements.Add(data);
				}
			}
			PreviewSaveEvent?.Invoke(this, new LSGenericEventArgs<StateObject>(stateObject));
			try
			{
				using (var stream = File.Open(FileName, FileMode.Create))
				{
					Serializer.Serialize(stream, stateObject);
				}
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.TraceWarning("Window states of " + WindowTypeName + " not saved: " + ex.ToDetailedString());
			}
		}
	}
}
