using System;
using UnityEngine;

/// <summary>
/// The last awoken T is Instance until it is destroyed. Registered callbacks hear every change,
/// null included, and the current value when they register.
/// </summary>
public class SingletonBehavior<T> : PeriodicBehavior where T : SingletonBehavior<T>
{
	private static T s_instance;
	private static event Action<T> s_instanceSet;

	public static T Instance
	{
		get { return s_instance; }
		private set
		{
			s_instance = value;
			if (s_instanceSet != null)
			{
				s_instanceSet(value);
			}
		}
	}

	public static void RegisterInstanceSet(Action<T> callback)
	{
		s_instanceSet += callback;
		callback(s_instance);
	}

	public static void UnregisterInstanceSet(Action<T> callback)
	{
		s_instanceSet -= callback;
	}

	protected override void Awake()
	{
		base.Awake();
		Instance = (T)this;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (ReferenceEquals(s_instance, this))
		{
			Instance = null;
		}
	}
}
