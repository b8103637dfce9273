/*
 * Exposes a selected value of type U to listeners while following a parent selector of type T. The
 * value comes from a swappable property object, and setting SelectedObject directly routes through
 * an internal dummy property. Enabling looks up the parent selector and registers for its change
 * callback. Each parent change moves the SubscribeEvents and UnsubscribeEvents hooks from the old
 * parent selection to the new one. Disabling undoes those registrations.
 */
using System;
using UnityEngine;

public abstract class ReselectorBehavior<T, U> : PeriodicBehavior, ISelectA<U>
{
    /********************************************************************************************/

    public event Action OnSelectedObjectChanged;

    /********************************************************************************************/

    public T ParentSelectedObject
    {
        get
        {
            // With no parent selector found, this reports default(T), for example null for
            // reference types.
            if (m_parentSelector == null)
            {
                return default(T);
            }

            return m_parentSelector.SelectedObject;
        }
    }

    public U SelectedObject
    {
        get
        {
            if (m_selectedProperty != null)
            {
                return m_selectedProperty.Value;
            }
            
            return default(U);
        }

        set
        {
            // The value is stored before any property switch, so the notification raised by the
            // SelectedProperty setter already sees it.
            m_dummyProperty.Value = value;

            // When the dummy is already active, no switch happens, and any notification comes only
            // through the dummy's value-changed callback.
            if (m_selectedProperty != m_dummyProperty)
            {
                SelectedProperty = m_dummyProperty;
            }
        }
    }

    public ISelectorProperty<U> SelectedProperty
    {
        get { return m_selectedProperty; }

        set
        {
            // Reassigning the same property does nothing, so there is no duplicate subscription or
            // notification.
            if (m_selectedProperty != value)
            {
                if (m_selectedProperty != null)
                {
                    // Unsubscribe from the old property first so that its later changes no longer
                    // raise this object's event.
                    m_selectedProperty.UnsubscribeValueChanged(OnPropertyChanged);
                }

                m_selectedProperty = value;

                if (m_selectedProperty != null)
                {
                    m_selectedProperty.SubscribeValueChanged(OnPropertyChanged);
                }

                // Switching property counts as a selection change even if both properties hold
                // equal values; a null property reports default(U).
                NotifySelectedObjectChanged(SelectedObject);
            }
        }
    }

    /********************************************************************************************/

    public void SubscribeSelectedObjectChanged(Action action)
    {
        OnSelectedObjectChanged += action;
    }

    public void UnsubscribeSelectedObjectChanged(Action action)
    {
        OnSelectedObjectChanged -= action;
    }

    /********************************************************************************************/

    protected override void OnEnable()
    {
        base.OnEnable();
        FindParentSelector();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (m_previousParentSelectedObject != null)
        {
            // Drop the hooks on the parent's current selection before detaching from the parent.
            UnsubscribeEvents(m_previousParentSelectedObject);
        }

        if (m_parentSelector != null)
        {
            m_parentSelector.UnsubscribeSelectedObjectChanged(OnParentSelectedObjectChanged);
            // Cleared so that ParentSelectedObject reports default(T) while disabled.
            m_parentSelector = null;
        }
    }

    /********************************************************************************************/
    
    private void OnPropertyChanged(object value)
    {
        // The property reports an untyped value, and the cast assumes it holds a U.
        NotifySelectedObjectChanged((U)value);
    }

    /********************************************************************************************/

    [Tooltip("If set, another component on the same object can be this component's parent.")]
    [SerializeField]
    private bool m_allowSelfParent;

    private ISelectA<T> m_parentSelector;
    private ISelectorProperty<U> m_selectedProperty;
    private T m_previousParentSelectedObject;
    private SelectorProperty<U> m_dummyProperty = new SelectorProperty<U>();

    /********************************************************************************************/

    public void FindParentSelector()
    {
        // The field is passed by ref so the shared helper can assign the found parent and register
        // OnParentSelectedObjectChanged on it.
        SelectorListenerBehavior<T>.FindParentSelector(this, ref m_parentSelector,
            OnParentSelectedObjectChanged, m_allowSelfParent);
    }

    /********************************************************************************************/

    protected virtual void SubscribeEvents(T target)
    {

    }

    protected virtual void UnsubscribeEvents(T target)
    {

    }

    /********************************************************************************************/

    protected virtual void OnParentSelectedObjectChanged()
    {
        if (m_previousParentSelectedObject != null)
        {
            UnsubscribeEvents(m_previousParentSelectedObject);
        }

        m_previousParentSelectedObject = ParentSelectedObject;

        if (m_previousParentSelectedObject != null)
        {
            SubscribeEvents(m_previousParentSelectedObject);
        }
    }

    protected virtual void NotifySelectedObjectChanged(U selected)
    {
        if (OnSelectedObjectChanged != null)
        {
            OnSelectedObjectChanged();
        }
    }
}
