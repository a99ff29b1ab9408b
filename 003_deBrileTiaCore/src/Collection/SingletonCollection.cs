/*
 * Keeps at most one instance per type key in a concurrent dictionary. The key is either the item's
 * runtime type or an explicitly given type, which Add requires to be assignable to T. Add throws
 * on a duplicate key and Replace overwrites. Get creates an instance through a factory on the
 * first request and returns the stored one afterwards. Enumerating yields the stored instances.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace de.BrileTia.Core.Collection
{
	public class SingletonCollection<T>: IReadOnlyCollection<T>
	{
		private ConcurrentDictionary<Type, T> instances = new ConcurrentDictionary<Type, T>();

		public SingletonCollection()
		{
		}

		public SingletonCollection(IEnumerable<T> instances)
		{
			foreach(var instance in instances)
			{
				this.Add(instance);
			}
		}

		public SingletonCollection(params T[] instances): this((IEnumerable<T>)instances)
		{
		}

		public int Count
		{
			get
			{
				return instances.Count;
			}
		}

		/// <summary>
		/// Stores the item under U rather than under its runtime type, so Get&lt;U&gt; finds it
		/// later.
		/// </summary>
		public void Add<U>(T item)
			where U : T
		{
			this.Add(typeof(U), item);
		}

		public void Add(Type typeToUse, T item)
		{
			if(typeToUse == null)
			{
				throw new ArgumentNullException(nameof(typeToUse));
			}

			if(!typeof(T).IsAssignableFrom(typeToUse))
			{
				throw new ArgumentException($"Type {typeToUse} does not inherit from {typeof(T)}!", nameof(typeToUse));
			}

			// TryAdd fails for a key that already exists, so a second Add for the same type throws
			// instead of overwriting; Replace is the overwriting path.
			if(!instances.TryAdd(typeToUse, item))
			{
				throw new InvalidOperationException($"A Object with type {typeToUse} was already added!");
			}
		}

		public void Add(T item)
		{
			if(item == null)
			{
				throw new ArgumentNullException(nameof(item));
			}

			this.Add(item.GetType(), item);
		}

		public void Clear()
		{
			instances.Clear();
		}

		public T Get(Type type, Func<Type, T> valueFactory)
		{
			// Under concurrent calls the factory may run more than once, but only one result is
			// stored and returned to every caller.
			return instances.GetOrAdd(type, valueFactory);
		}

		public T Get(Type type)
		{
			return instances.GetOrAdd(type, (t) => TypeExtension.CreateInstance<T>(t));
		}

		/// <summary>
		/// The cast throws InvalidCastException when the value stored under typeof(U) is not a U,
		/// which Add(Type, T) or Replace can produce.
		/// </summary>
		public U Get<U>()
			where U : T, new()
		{
			return (U)instances.GetOrAdd(typeof(U), (t) => new U());
		}

		public U Get<U>(Func<U> valueFactory)
			where U : T
		{
			return (U)instances.GetOrAdd(typeof(U), (t) => valueFactory());
		}

		public IEnumerator<T> GetEnumerator()
		{
			return this.instances.Values.GetEnumerator();
		}

		public void Replace(T item)
		{
			var type = item.GetType();
			if(!instances.TryAdd(type, item))
			{
				instances[type] = item;
			}
		}

		public void Replace<U>(T item)
			where U : T
		{
			this.Replace(typeof(U), item);
		}

		/// <summary>
		/// TryAdd followed by indexer assignment either adds or overwrites. Unlike Add(Type, T), it
		/// does not check that the type is assignable to T.
		/// </summary>
		public void Replace(Type type, T item)
		{
			if(type == null)
			{
				throw new ArgumentNullException(nameof(type));
			}

			if (!instances.TryAdd(type, item))
			{
				instances[type] = item;
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
