/*
 * Lets a component follow the selection of the nearest ISelectA<T> above it in the transform
 * hierarchy. On enable it finds that selector and subscribes to its change event. Each change
 * unhooks handlers from the previously selected object, hooks them to the new one, then reports
 * the new selection. Outside code gets three events: selection changes, which fire at once on
 * subscribe, and subscribe and unsubscribe hooks that are replayed against the current object when
 * added or removed. Disabling undoes the hooks and drops the parent, so the next enable searches
 * again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SelectorListenerBehavior<T> : PeriodicBehavior
{
	[Tooltip("If set, another component on the same object can be this component's parent.")]
	[SerializeField]
	private bool m_allowSelfParent;
	private ISelectA<T> m_parentSelector;

	/// <summary>
	/// The object the subscribe hooks were last applied to, kept so that exactly this object
	/// receives the matching unsubscribe.
	/// </summary>
	private T m_previousParentSelectedObject;

	private event Action<T> m_parentSelectionChangedEvent;
	private event Action<T> m_subscribeEventsEvent;
	private event Action<T> m_unsubscribeEventsEvent;

	//Static Call Cache, for searching for component
	private static List<Component> s_componentBuffer = new List<Component>();
	public T ParentSelectedObject
	{
		get
		{
			if (m_parentSelector == null)
			{
				return default(T);
			}
			else
			{
				return m_parentSelector.SelectedObject;
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		FindParentSelector(m_allowSelfParent);
	}

	public void SubscribeSelectionChanged(Action<T> action)
	{
		m_parentSelectionChangedEvent += action;
		// Called at once with the current value, null included, so a new subscriber starts in
		// sync.
		action(ParentSelectedObject);
	}

	public void UnsubscribeSelectionChanged(Action<T> action)
	{
		m_parentSelectionChangedEvent -= action;
	}

	public void SubscribeSubscribeEvents(Action<T> action)
	{
		m_subscribeEventsEvent += action;
		if (ParentSelectedObject != null)
		{
			action(ParentSelectedObject);
		}
	}

	public void UnsubscribeSubscribeEvents(Action<T> action)
	{
		m_subscribeEventsEvent -= action;
	}

	public void SubscribeUnsubscribeEvents(Action<T> action)
	{
		m_unsubscribeEventsEvent += action;
	}

	public void UnsubscribeUnsubscribeEvents(Action<T> action)
	{
		m_unsubscribeEventsEvent -= action;
		// The removed handler runs once more against the current object so it can detach what it
		// attached.
		if (ParentSelectedObject != null)
		{
			action(ParentSelectedObject);
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// The current object is unhooked and cleared so that a later change or re-enable does not
		// unhook it a second time.
		if (m_previousParentSelectedObject != null)
		{
			UnsubscribeEvents(m_previousParentSelectedObject);
			m_previousParentSelectedObject = default(T);
		}
		if (m_parentSelector != null)
		{
			m_parentSelector.UnsubscribeSelectedObjectChanged(OnParentSelectedObjectChanged);
			m_parentSelector = null;
		}
	}

	public void FindParentSelector(bool allowSelfParent)
	{
		FindParentSelector(this, ref m_parentSelector, OnParentSelectedObjectChanged, allowSelfParent);
	}

	public static ISelectA<T> FindParentSelector(Component listener, bool allowSelfParent)
	{
		ISelectA<T> temp = null;
		// With no callback and an empty starting parent, this only searches and returns the
		// selector, or null after logging an error.
		return FindParentSelector(listener, ref temp, null, allowSelfParent);
	}

	public static ISelectA<T> FindParentSelector(Component listener, ref ISelectA<T> currentParent, Action callback, bool allowSelfParent)
	{
		Type interfaceType = typeof(ISelectA<T>);
		ISelectA<T> foundSelector = null;
		// Start at parent, or at the listener itself when self-parenting is allowed.
		for (Transform trans = allowSelfParent ? listener.transform : listener.transform.parent; trans != null && foundSelector == null; trans = trans.parent)
		{
			// GetComponents refills the shared static buffer, which avoids allocating a new list
			// on each search.
			trans.GetComponents<Component>(s_componentBuffer);
			foreach (var component in s_componentBuffer)
			{
				// The listener itself is skipped, so self-parenting means another component on the
				// same object; the first match on the nearest transform wins.
				if (component != listener && interfaceType.IsAssignableFrom(component.GetType()))
				{
					foundSelector = (ISelectA<T>)component;
					break;
				}
			}
		}
		if (foundSelector == null)
		{
			Debug.LogError("'" + listener.name + "' (" + listener.GetType().Name + ") could not find a parent selector.", listener);
		}
		// An unchanged parent returns early, so the callback does not fire.
		if (foundSelector == currentParent)
		{
			return currentParent;
		}
		//Remove old subscription first
		if (currentParent != null && callback != null)
		{
			currentParent.UnsubscribeSelectedObjectChanged(callback);
		}
		//set the parent
		currentParent = foundSelector;

		//Subscribe and notify callback
		if (currentParent != null && callback != null)
		{
			currentParent.SubscribeSelectedObjectChanged(callback);
		}
		// The callback runs even when no selector was found, so the listener can react to losing
		// its parent.
		if (callback != null)
		{
			callback();
		}
		return foundSelector;
	}

	protected virtual void SubscribeEvents(T target)
	{
		if (m_subscribeEventsEvent != null)
		{
			m_subscribeEventsEvent(target);
		}
	}

	protected virtual void UnsubscribeEvents(T target)
	{
		if (m_unsubscribeEventsEvent != null)
		{
			m_unsubscribeEventsEvent(target);
		}
	}

	//The handler for the ParentSelector. Handles unsubscribing and subscribing for events.
	protected virtual void OnParentSelectedObjectChanged()
	{
		// Old hooks come off before new ones go on, so handlers are never attached to two objects
		// at once.
		if (m_previousParentSelectedObject != null)
		{
			UnsubscribeEvents(m_previousParentSelectedObject);
		}
		m_previousParentSelectedObject = ParentSelectedObject;
		if (m_previousParentSelectedObject != null)
		{
			SubscribeEvents(m_previousParentSelectedObject);
		}
		if (m_parentSelectionChangedEvent != null)
		{
			m_parentSelectionChangedEvent(ParentSelectedObject);
		}
	}
}
