using System;
using System.Collections.Generic;

public interface ISelectorProperty<T>
{
	T Value { get; }

	void SubscribeValueChanged(Action<object> callback);

	void UnsubscribeValueChanged(Action<object> callback);
}

/// <summary>
/// An observable value: setting a different value calls the subscribers with it, boxed.
/// </summary>
public class SelectorProperty<T> : ISelectorProperty<T>
{
	private T m_value;
	private event Action<object> m_valueChanged;

	public T Value
	{
		get { return m_value; }
		set
		{
			// Objects by reference, so a destroyed object can be replaced by null.
			if (typeof(T).IsValueType ? EqualityComparer<T>.Default.Equals(m_value, value) : ReferenceEquals(m_value, value))
			{
				return;
			}
			m_value = value;
			if (m_valueChanged != null)
			{
				m_valueChanged(value);
			}
		}
	}

	public void SubscribeValueChanged(Action<object> callback)
	{
		m_valueChanged += callback;
	}

	public void UnsubscribeValueChanged(Action<object> callback)
	{
		m_valueChanged -= callback;
	}
}
