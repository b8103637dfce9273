/*
 * Tracks two parent selections at once. Only the first has its selected object remembered, so its
 * per-target subscriptions move from the old object to the new one whenever that selection
 * changes.
 */
using UnityEngine;

/// <summary>
/// SelectorListenerBehavior with two parents: follows the nearest ISelectA&lt;T1&gt; and the nearest
/// ISelectA&lt;T2&gt; above it; per-target events follow the first selection.
/// </summary>
public class SelectorListenerBehavior<T1, T2> : PeriodicBehavior
{
	[Tooltip("If set, another component on the same object can be this component's parent.")]
	[SerializeField]
	private bool m_allowSelfParent;
	private ISelectA<T1> m_parentSelector1;
	private ISelectA<T2> m_parentSelector2;
	/// <summary>
	/// Kept because by the time the change callback runs, the parent already reports the new
	/// object, and the old one is needed to unsubscribe.
	/// </summary>
	private T1 m_previousParentSelectedObject1;

	public T1 ParentSelectedObject1
	{
		get { return m_parentSelector1 == null ? default(T1) : m_parentSelector1.SelectedObject; }
	}

	public T2 ParentSelectedObject2
	{
		get { return m_parentSelector2 == null ? default(T2) : m_parentSelector2.SelectedObject; }
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// The single-parent lookup is reused for each selector, each with its own change handler
		// and the same self-parent setting.
		SelectorListenerBehavior<T1>.FindParentSelector(this, ref m_parentSelector1, OnParentSelectedObjectChanged1, m_allowSelfParent);
		SelectorListenerBehavior<T2>.FindParentSelector(this, ref m_parentSelector2, OnParentSelectedObjectChanged2, m_allowSelfParent);
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		// Everything is undone and the fields are cleared, so the next OnEnable looks the parents
		// up again.
		if (m_previousParentSelectedObject1 != null)
		{
			UnsubscribeEvents1(m_previousParentSelectedObject1);
			m_previousParentSelectedObject1 = default(T1);
		}
		if (m_parentSelector1 != null)
		{
			m_parentSelector1.UnsubscribeSelectedObjectChanged(OnParentSelectedObjectChanged1);
			m_parentSelector1 = null;
		}
		if (m_parentSelector2 != null)
		{
			m_parentSelector2.UnsubscribeSelectedObjectChanged(OnParentSelectedObjectChanged2);
			m_parentSelector2 = null;
		}
	}

	protected virtual void SubscribeEvents1(T1 target)
	{
	}

	protected virtual void UnsubscribeEvents1(T1 target)
	{
	}

	protected virtual void OnParentSelectedObjectChanged1()
	{
		if (m_previousParentSelectedObject1 != null)
		{
			UnsubscribeEvents1(m_previousParentSelectedObject1);
		}
		m_previousParentSelectedObject1 = ParentSelectedObject1;
		if (m_previousParentSelectedObject1 != null)
		{
			SubscribeEvents1(m_previousParentSelectedObject1);
		}
	}

	/// <summary>
	/// Empty by default: the second selection has no per-target bookkeeping, and subclasses
	/// override this to react to it.
	/// </summary>
	protected virtual void OnParentSelectedObjectChanged2()
	{
	}
}
