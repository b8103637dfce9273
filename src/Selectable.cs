/*
 * Base class for anything the player can hover and click, and holder of the global selection
 * state. Static properties track the selected, previous and hovered objects and the SelectionMode.
 * Their setters update instance visuals, play audio and raise change events, and a mode change
 * swaps the matching InputContext on the InputManager. Instances feed this state from Unity
 * pointer events and a per-frame CanSelect recheck. Through SelectableParent chains, clicks select
 * the root, hover visuals go to the root, and IsSelected flows down to child components.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class Selectable : PeriodicBehavior, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler, IDisplayName
{
    /// <summary>
    /// Reused buffer so the IsSelected setter doesn't allocate a list on every change.
    /// </summary>
    private List<Selectable> m_children = new List<Selectable>();

    private bool m_selected;
    /// <summary>
    /// Recurses into every Selectable component below this one; GetComponentsInChildren also
    /// returns this object, hence the skip. Audio is not played here: only the directly selected
    /// object gets NotifySelected or NotifyDeselected.
    /// </summary>
    public bool IsSelected
    {
        get { return m_selected; }
        set
        {
            m_selected = value;
            m_children.Clear();
            GetComponentsInChildren(m_children);
            foreach (var selectable in m_children)
            {
                if (selectable != this)
                {
                    selectable.IsSelected = m_selected;
                }
            }

            if (m_animator != null)
            {
                m_animator.SetBool(s_isSelectedHash, m_selected);
            }
        }
    }

    [SerializeField] private AudioClip m_selectAudio;
    [SerializeField] private AudioClip m_deselectAudio;
    [SerializeField] private AudioClip m_hoverAudio;

    /// <summary>
    /// Time of the last selection change, read by StartHover for its hover audio cooldown.
    /// </summary>
    private static float s_selectTimestamp;

    private static SelectionMode s_currentMode;

    /// <summary>
    /// On a real change, the old mode's context is removed and the new one, if any, is pushed
    /// before listeners hear of it. For example, Default to CreateTradeRoute pushes the cancel
    /// context, and going back removes it.
    /// </summary>
    public static SelectionMode CurrentMode { get { return s_currentMode; } set { if (s_currentMode != value) { var prev = GetInputContextForSelectionMode(s_currentMode); InputManager.Instance.RemoveContext(prev); s_currentMode = value; var next = GetInputContextForSelectionMode(s_currentMode); if (next != null) { InputManager.Instance.PushContext(next); } if (OnSelectionModeChanged != null) { OnSelectionModeChanged(s_currentMode); } } } }

    public static event Action<SelectionMode> OnSelectionModeChanged;

    private static Selectable s_previousSelectedObject;
    /// <summary>
    /// Gets the last selected object prior to the current selected object.
    /// </summary>
    /// <remarks>[null] if there is no previously selected object.</remarks>
    public static Selectable PreviousSelectedObject { get { return s_previousSelectedObject; } }

    private static Selectable s_selectedObject;
    /// <summary>
    /// Gets and sets the currently selected object. [null] indicates no objects are selected.
    /// </summary>
    /// <remarks>The getter and setter are 'static,' thus operating on global state.</remarks>
    public static Selectable SelectedObject
    {
        get
        {
            return s_selectedObject;
        }
        set
        {
            // The old object is cleared before the new one is marked, so when the new one is a
            // child of the old, its flag ends up set. PreviousSelectedObject takes the old value
            // even when it was null.
            if (s_selectedObject != value)
            {
                var prev = s_selectedObject;
                if (prev != null)
                {
                    prev.IsSelected = false;
                    prev.NotifyDeselected();
                }

                s_previousSelectedObject = s_selectedObject;
                s_selectedObject = value;
                if (value != null)
                {
                    value.IsSelected = true;
                    value.NotifySelected();
                }

                s_selectTimestamp = Time.unscaledTime;
                if (OnSelectedObjectChanged != null)
                {
                    OnSelectedObjectChanged(s_selectedObject);
                }
            }
        }
    }
    /// <summary>
    /// Called when the composite 'SelectedObject' changes for any reason.</summary>
    public static event Action<Selectable> OnSelectedObjectChanged;

    private static object s_hoveredObject;
    /// <summary>
    /// Get and sets the object that the pointer is hovering over (if any) regardless of if that object is selectable.</summary>
    public static object HoveredObject
    {
        get
        {
            return s_hoveredObject;
        }
        set
        {
            // Hover visuals go to the chain's root, and values that aren't Selectable are stored
            // and reported without any visual change.
            if (value != s_hoveredObject)
            {
                var next = value as Selectable;
                var prev = s_hoveredObject as Selectable;

                if (prev != null)
                {
                    GetRoot(prev).EndHover();
                }
                if (next != null)
                {
                    GetRoot(next).StartHover();
                }
                s_hoveredObject = value;
                if (OnHoveredObjectChanged != null)
                {
                    OnHoveredObjectChanged(s_hoveredObject);
                }
            }
        }
    }
    /// <summary> Gets whether this selectable is the hovered object. </summary>
    public bool IsHovered
    {
        get
        {
            return s_hoveredObject == this;
        }
    }
    public static event Action<object> OnHoveredObjectChanged;

    protected UnityEngine.Animator m_animator;

    static int s_isSelectedHash;
    static int s_isHoveredHash;

    [UnityEngine.RuntimeInitializeOnLoadMethod]
    private static void StaticInit()
    {
        s_isSelectedHash = UnityEngine.Animator.StringToHash("IsSelected");
        s_isHoveredHash = UnityEngine.Animator.StringToHash("IsHovered");
    }

    public virtual Selectable SelectableParent { get { return null; } }

    /// <summary>
    /// Follows SelectableParent up to an object without one; the argument must not be null.
    /// </summary>
    public static Selectable GetRoot(Selectable selectable)
    {
        while (selectable.SelectableParent != null)
        {
            selectable = selectable.SelectableParent;
        }
        return selectable;
    }

    private static InputContext s_createTradeRouteInputContext;

    /// <summary>
    /// Only CreateTradeRoute has a context: one shared instance, built on first use, that sends
    /// Escape, Delete and the right mouse button to PlayerActions.CancelNodePlacement.
    /// </summary>
    public static InputContext GetInputContextForSelectionMode(SelectionMode mode)
    {
        switch (mode)
        {
            case SelectionMode.CreateTradeRoute:
                if (s_createTradeRouteInputContext == null)
                {
                    s_createTradeRouteInputContext = new InputContext("CreateTradeRoute", true);
                    s_createTradeRouteInputContext.AddBinding(PlayerActions.CancelNodePlacement,
                        KeyCode.Escape, KeyCode.Delete, KeyCode.Mouse1);
                }
                return s_createTradeRouteInputContext;
            default:
                break;
        }
        return null;
    }

    /// <summary>
    /// True when this object or any SelectableParent above it is SelectedObject.
    /// </summary>
    public bool IsSelectedInHierarchy
    {
        get
        {
            var r = this;
            while (r != null)
            {
                if (SelectedObject == r)
                {
                    return true;
                }
                r = r.SelectableParent;
            }
            return false;
        }
    }

    /// <summary>
    /// Symmetric: true if both are the same object or if either one, as an ICoHoverable, accepts
    /// the other.
    /// </summary>
    public static bool ShouldCoHover(object a, object b)
    {
        var cohA = a as ICoHoverable;
        var cohB = b as ICoHoverable;
        return a == b || (cohA != null && cohA.ShouldCoHover(b)) || (cohB != null && cohB.ShouldCoHover(a));
    }

    protected override void Awake()
    {
        base.Awake();
        m_animator = GetComponent<UnityEngine.Animator>();
    }

    protected override void Start()
    {
        base.Start();
        // A child created after its parent was selected would otherwise start unselected.
        if (SelectableParent != null)
        {
            IsSelected = SelectableParent.IsSelected;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Keeps the static selection from pointing at a destroyed object.
        if (SelectedObject == this)
        {
            SelectedObject = null;
        }
    }

    protected override void Update()
    {
        base.Update();

        // CanSelect may depend on the mouse's world position, so hover is rechecked every frame
        // while the pointer stays inside.
        if (m_isPointerInside)
        {
            if (IsHovered)
            {
                if (!CanSelect(InGameManager.Instance.MouseWorldPosition) && HoveredObject == this)
                {
                    HoveredObject = null;
                }
            }
            else
            {
                if (CanSelect(InGameManager.Instance.MouseWorldPosition))
                {
                    HoveredObject = this;
                }
            }
        }

        // Every Selectable runs this each frame, but the first one to delete the selection nulls
        // it, so the others find nothing. During route creation the cancel context handles its own
        // keys instead.
        if (CurrentMode == SelectionMode.Default)
        {
            if (UnityEngine.Input.GetButtonDown("Delete") && SelectedObject != null)
            {
                if (SelectedObject.Delete())
                {
                    SelectedObject = null;
                }
            }
        }
    }

    public static void SelectAndCenter(Selectable selectable)
    {
        SelectedObject = selectable;
        if (selectable)
        {
            CameraControl.Instance.FocusOn(selectable.transform.position, 0.5f);
        }
    }

    public virtual void NotifySelected()
    {
        if (m_selectAudio)
        {
            GlobalManager.Instance.UiAudioSource.PlayOneShot(m_selectAudio);
        }
    }

    public virtual void NotifyDeselected()
    {
        if (m_deselectAudio)
        {
            GlobalManager.Instance.UiAudioSource.PlayOneShot(m_deselectAudio);
        }
    }

    /// <summary>
    /// Only a true result clears the selection in Update.
    /// </summary>
    public virtual bool Delete()
    {
        return false;
    }

    /// <summary>
    /// Gate for clicks, pointer enter and the per-frame hover recheck; the default accepts every
    /// position.
    /// </summary>
    protected virtual bool CanSelect(Vector3 mouseWorld)
    {
        return true;
    }

    public virtual void StartHover()
    {
        // Silent for the selected object or within the cooldown: with a cooldown of 0.25 and a
        // selection at 10.0, a hover at 10.1 plays nothing, since 10.25 > 10.1.
        if (!IsSelected && m_hoverAudio != null && s_selectTimestamp + GlobalManager.Instance.GlobalData.AudioSelectHoverCooldown <= Time.unscaledTime)
        {
            GlobalManager.Instance.UiAudioSource.PlayOneShot(m_hoverAudio);
        }

        if (m_animator != null)
        {
            m_animator.SetBool(s_isHoveredHash, true);
        }
    }

    public virtual void EndHover()
    {
        if (m_animator != null)
        {
            m_animator.SetBool(s_isHoveredHash, false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // In CreateTradeRoute mode a click only commits: a successful Commit on a Planet returns
        // to Default and selects the route. A failed commit or a non-planet click keeps placement
        // going. If the selection is no TradeRouteNode, the mode drops to Default.
        var scm = CurrentMode;
        if (scm == SelectionMode.CreateTradeRoute)
        {
            var tradeRouteNode = SelectedObject as TradeRouteNode;
            if (tradeRouteNode == null)
            {
                CurrentMode = SelectionMode.Default;
                return;
            }

            var planet = this as Planet;
            if (planet != null && tradeRouteNode.Commit(planet))
            {
                CurrentMode = SelectionMode.Default;
                SelectedObject = tradeRouteNode.ParentRoute;
            }
        }
        else
        {
            if (scm == SelectionMode.Default)
            {
                // Any part of a chain selects its root, the same walk as GetRoot.
                if (CanSelect(eventData.pointerCurrentRaycast.worldPosition))
                {
                    var root = this;
                    while (root.SelectableParent != null)
                    {
                        root = root.SelectableParent;
                    }
                    SelectedObject = root;
                }
            }
        }
    }

    private bool m_isPointerInside;

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Events another handler already used are ignored; this one marks the event used once it
        // takes the hover.
        if (eventData.used)
        {
            return;
        }
        m_isPointerInside = true;

        if (CanSelect(eventData.pointerCurrentRaycast.worldPosition))
        {
            HoveredObject = this;
            eventData.Use();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (eventData.used)
        {
            return;
        }
        m_isPointerInside = false;

        if (HoveredObject == this)
        {
            HoveredObject = null;
        }
    }

    public virtual string GetDisplayName()
    {
        return "";
    }
}
