using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks an object as requiring user input, animating the object to drive the users attention to it.
/// </summary>
public class Hintable : PeriodicBehavior {

    /// <summary>
    /// All of the hintable objects in the scene.
    /// </summary>
    public static List<Hintable> Instances = new List<Hintable>();

    [Tooltip( "Key used to identify this object in scripts." )]
    [SerializeField]
    private string m_key = "";

    /// <summary>
    /// Key describing this hint. When this hint is activated, all Hintables associated with this tag will trigger.
    /// </summary>
    public string Key
    {
        get { return m_key; }
        set
        {
            m_key = value;

            // A hint that is already on stays on when its key changes; otherwise it follows
            // whether the new key is active.
            if( !m_isActive )
            {
                SetHinted( s_activeKeys.Contains( Key ) );
            }
        }
    }

    [SerializeField]
    private Animator m_animator;

    private bool m_isActive;

    private static List<Hintable> s_activeHints = new List<Hintable>();
    private static List<string> s_activeKeys = new List<string>();

    // Begin Unity interface.

    protected override void Awake()
    {
        base.Awake();

        if( m_animator == null )
        {
            m_animator = GetComponent<Animator>();
        }

        Instances.Add( this );
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Reapplies the animator state, because an Animator loses its parameters when the object
        // is disabled.
        SetHinted( m_isActive || s_activeKeys.Contains( m_key ) );
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Instances.Remove( this );
        // Also removed from the active list, so ClearAllHints does not reach a destroyed object.
        s_activeHints.Remove( this );
    }

    // End Unity interface.

    /// <summary>
    /// Sets the active state of all hintables with the given key.
    /// </summary>
    public static void SetByKey( string key, bool state )
    {
        foreach( Hintable hint in Instances )
        {
            if( hint.Key == key )
            {
                hint.SetHinted( state );
            }
        }

        // Keys are stored only as strings, so Hintables created later with this key turn on in
        // OnEnable. Add allows duplicates, and Remove takes out only one copy.
        if( state )
        {
            s_activeKeys.Add( key );
        }
        else
        {
            s_activeKeys.Remove( key );
        }
    }

    /// <summary>
    /// Removes all hints entirely.
    /// </summary>
    public static void ClearAllHints()
    {
        // Goes backwards because SetHinted(false) removes entries from this list.
        for( int i = s_activeHints.Count - 1; i >= 0; --i )
        {
            s_activeHints[i].SetHinted( false );
        }

        s_activeKeys.Clear();
    }

    /// <summary>
    /// Overrides the active state of this hint without adding it to the listing of active hints.
    /// </summary>
    public void SetHinted( bool state )
    {
        m_isActive = state;

        if( m_animator )
        {
            m_animator.SetBool( "Hinted", state );
        }

        if( state )
        {
            // AddUnique keeps one entry per hint however often it is turned on.
            s_activeHints.AddUnique( this );
        }
        else
        {
            s_activeHints.Remove( this );
        }
    }

}
