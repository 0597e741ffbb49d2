// Stand-in for Stan's Assets Android Native plugin (SA_Singleton): the lazily made single instance of each plug-in manager.
using System;
using System.Collections.Generic;

/// <summary>The instances live in one non-generic table, so clearing it (or re-running this type's initializer) forgets them all.</summary>
public abstract class SA_Singleton
{
	protected static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();
}

public abstract class SA_Singleton<T> : SA_Singleton where T : SA_Singleton<T>, new()
{
	public static T instance
	{
		get
		{
			object made;
			if (!instances.TryGetValue(typeof(T), out made))
				instances[typeof(T)] = made = new T();
			return (T)made;
		}
	}
}
