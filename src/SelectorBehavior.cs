/*
 * Exposes a selected value that mirrors either an external ISelectorProperty or, when the value is
 * assigned directly, an internal property owned by this component; every switch of source is
 * announced through OnSelectedObjectChanged.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

public class SelectorBehavior<T> : PeriodicBehavior, ISelectA<T>
{
	[SerializeField]
	[FormerlySerializedAs("m_selectedObject")]
	private T m_initialSelection;

	private ISelectorProperty<T> m_selectedProperty;
	private SelectorProperty<T> m_dummyProperty = new SelectorProperty<T>();

	public T SelectedObject
	{
		get
		{
			if (m_selectedProperty != null)
			{
				return m_selectedProperty.Value;
			}
			else
			{
				return default(T);
			}
		}
		set
		{
			// The dummy gets the value before the switch, so the notification raised by the
			// SelectedProperty setter already sees the new value; if the dummy is already the
			// source, this setter raises nothing itself and any notice comes through
			// OnPropertyChanged.
			m_dummyProperty.Value = value;
			if (m_selectedProperty != m_dummyProperty)
			{
				SelectedProperty = m_dummyProperty;
			}
		}
	}

	public ISelectorProperty<T> SelectedProperty
	{
		get
		{
			return m_selectedProperty;
		}
		set
		{
			// The handler moves from the old source to the new one, so only one property at a time
			// can trigger OnPropertyChanged.
			if (m_selectedProperty != value)
			{
				if (m_selectedProperty != null)
				{
					m_selectedProperty.UnsubscribeValueChanged(OnPropertyChanged);
				}
				m_selectedProperty = value;
				if (m_selectedProperty != null)
				{
					m_selectedProperty.SubscribeValueChanged(OnPropertyChanged);
				}
				NotifySelectedObjectChanged(SelectedObject);
			}
		}
	}

	public event Action OnSelectedObjectChanged;

	protected override void Awake()
	{
		base.Awake();

		// The inspector value is applied only when nothing is selected yet, for example when a
		// property was assigned earlier.
		if (m_initialSelection != null && SelectedObject == null)
		{
			SelectedObject = m_initialSelection;
		}
	}

	protected override void DoOnValidate()
	{
		base.DoOnValidate();
		NotifySelectedObjectChanged(SelectedObject);
	}

	private void OnPropertyChanged(object value)
	{
		NotifySelectedObjectChanged((T)value);
	}

	public void SubscribeSelectedObjectChanged(Action action)
	{
		OnSelectedObjectChanged += action;
	}

	public void UnsubscribeSelectedObjectChanged(Action action)
	{
		OnSelectedObjectChanged -= action;
	}

	public void SelectForceReload(T selection)
	{
		// Notifies even when the value is unchanged; when this switches to the internal property,
		// listeners are notified twice.
		SelectedObject = selection;
		NotifySelectedObjectChanged(SelectedObject);
	}

	protected virtual void NotifySelectedObjectChanged(T selected)
	{
		if (OnSelectedObjectChanged != null)
		{
			OnSelectedObjectChanged();
		}
	}
}
