/*
 * Turns the parent inventory's contents into the Produces item over time. While the item can be
 * produced, Update adds to a normalized progress and produces once for each whole unit reached.
 * The Planet property keeps the planet surface and a level-changed subscription in step with the
 * parent planet. Efficiency, and so speed, comes from the planet level minus the item's level, or
 * from the static cheat. MoveTo swaps tiles with any factory already at the target. Save and Load
 * store the produceable, progress and last-produced time, and PostLoad restores parent references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Converts resources into other resources over-time.
/// </summary>
public class Factory : PeriodicBehavior, IDisplayName, IIcon, IDraggable, IHasColor, ICoHoverable, ISaveLoadable {
    // BEGIN Save / Load Interface.

    public void Save( SaveWriter writer )
    {
        // Write order must match Load: produceable, progress, then timestamp.
        writer.WriteScriptableObject( Produces );
        writer.Write( CurrentProgress );
        writer.Write( m_lastProducedTimestamp );
    }

    public void Load( SaveReader reader )
    {
        Produces = reader.ReadScriptableObject<Produceable>();
        CurrentProgress = reader.ReadSingle();
        m_lastProducedTimestamp = reader.ReadSingle();
    }

    public void PostLoad()
    {
        // Find parent component references again. They aren't created on this instance, so they aren't automatically applied.
        CacheParentComponents();

        // Marks the factory as placed, so Start skips picking a new tile for a loaded factory.
        m_hasGenerated = true;
    }

    // END Save / Load Interface.

    protected override void Awake()
    {
        base.Awake();
        CacheParentComponents();
        // Cached once, so each Produce call reuses one delegate instead of building a new one from
        // the method group.
        m_notifyItemProduced = NotifyItemProduced;
    }

    protected override void Start()
    {
        base.Start();

        if( Produces == null )
        {
            // No item selected, this is badly configured.
            Debug.LogError( "Factory '" + name + "' does not produce anything.", this );
        }

        if( !m_hasGenerated )
        {
            m_hasGenerated = true;
            // A new factory takes a free tile, leaving (0, 0) first so it does not block that tile
            // itself.
            if( m_planetSurface )
            {
                Position = new Vector2Int( -1, -1 );
                Position = m_planetSurface.GetPositionForNewFactory();
            }
        }

        // The parent planet is told here and again in OnDestroy, so its factory list follows this
        // object's lifetime.
        Planet parentPlanet = GetComponentInParent<Planet>();

        if( parentPlanet )
        {
            parentPlanet.NotifyFactoryAdded( this );
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Planet parentPlanet = GetComponentInParent<Planet>();

        if( parentPlanet )
        {
            parentPlanet.NotifyFactoryRemoved( this );
        }

        // Drops the level-changed subscription that the Planet setter added.
        if( m_planet )
        {
            m_planet.OnLevelChanged -= OnPlanetLevelChanged;
        }
    }

    protected override void DoOnValidate()
    {
        base.DoOnValidate();

        if( Produces == null )
        {
            name = "Factory";
        }
        else
        {
            name = Produces.name + "Factory";
        }
    }

    protected override void Update()
    {
        base.Update();

        if( CanProduce )
        {
            // SpeedMultiplier 2, a 0.5 second frame and an Interval of 4 add 2 * 0.5 / 4 = 0.25,
            // so one item every two seconds.
            CurrentProgress += EfficiencyLevel.SpeedMultiplier * Time.deltaTime / Produces.Interval;

            // One frame can finish several units: progress 2.3 produces twice and leaves 0.3.
            while( CurrentProgress >= 1.0 )
            {
                // re-check if we can produce as a result of starting a new crate.
                if( Produces.CanProduce( m_targetInventory ) )
                {
                    CurrentProgress -= 1.0f;
                    // Stored in game time from InGameManager, not in frame time.
                    m_lastProducedTimestamp = InGameManager.Instance.GameTimeElapsed;
                    Produces.Produce( m_targetInventory, m_notifyItemProduced );

                    if( OnProduceableProduced != null )
                    {
                        OnProduceableProduced( this, Produces );
                    }
                }
                else
                {
                    // When inputs run out partway through, leftover progress is dropped, which
                    // also ends the loop.
                    CurrentProgress = 0.0f;
                }
            }
        }
    }

    private void CacheParentComponents()
    {
        m_targetInventory = GetComponentInParent<Inventory>();
        // Goes through the Planet setter, so the surface lookup and the level-changed subscription
        // follow the current parent.
        Planet = GetComponentInParent<Planet>();
    }

    private void NotifyItemProduced( ResourceData resource )
    {
        if( OnItemProduced != null )
        {
            OnItemProduced( this, resource );
        }

        // Report progress to quests.
        InGameManager.Instance.PlayerCompany.NotifyItemProduced( resource, 1 );
    }

    // BEGIN IDisplayName.

    public string GetDisplayName()
    {
        return "Factory";
    }

    // END IDisplayName.

    // BEGIN IIcon.

    public Sprite GetIcon( Vector2 size )
    {
        return Produces.GetFactoryImage();
    }

    // END IIcon.

    // BEGIN IDraggable.

    public bool ShouldCoHover( object other )
    {
        // Co-hovers only with the exact produceable this factory makes.
        return other == Produces;
    }
    // END IDraggable.

    public Color GetColor()
    {
        return Produces.GetColor();
    }

    /// <summary>
    /// The game time this factory last produced something.
    /// </summary>
    public float LastProducedTimestamp { get { return m_lastProducedTimestamp; } }

    /// <summary>
    /// Current normalized turn-over.
    /// </summary>
    public float CurrentProgress { get; private set; }

    /// <summary>
    /// True if a work crate is ready to be created.
    /// </summary>
    public bool CanProduce { get { return Produces != null && Produces.CanProduce( m_targetInventory ); } }

    /// <summary>
    /// Gets the efficiency level of this factory.
    /// </summary>
    public EfficiencyLevel EfficiencyLevel
    {
        get
        {
            if( FastProductionCheat )
            {
                // The cheat uses the last index of FactoryEfficiencies for every factory.
                return new EfficiencyLevel( GlobalManager.Instance.GlobalData.FactoryEfficiencies.Length - 1 );
            }
            else
            {
                // Planet level 3 and item level 1 give level 2; with no planet the level is 0.
                return new EfficiencyLevel( Planet ? Planet.Level - Produces.GetLevel() : 0 );
            }

            // Not going to germ this computation into an field that's stored in the save game because
            // the upgrading happens in the inventory first, and the selected factory isn't updated.
        }
    }

    public Vector2Int Position { get; internal set; }

    public Planet Planet
    {
        get { return m_planet; }
            
        private set
        {
            if( m_planet != value )
            {
                if( m_planet )
                {
                    m_planet.OnLevelChanged -= OnPlanetLevelChanged;
                }

                m_planet = value;
                // The surface is taken from the new planet's GameObject, so Start and MoveTo
                // always use the current planet's surface.
                m_planetSurface = GameObjectUtility.GetComponent<PlanetSurface>( m_planet ? m_planet.gameObject : null );

                if( m_planet )
                {
                    m_planet.OnLevelChanged += OnPlanetLevelChanged;
                }
            }
        }
    }

    /// <summary>
    /// DEBUG - Cheat changing production speed of all factories.
    /// </summary>
    public static bool FastProductionCheat
    {
        get { return s_fastProductionCheat; }

        set
        {
            if( s_fastProductionCheat != value )
            {
                s_fastProductionCheat = value;

                // Every Factory found in the scene is notified, since all of their efficiencies
                // read this static flag.
                foreach( Factory factory in FindObjectsOfType<Factory>() )
                {
                    if( factory.OnEfficiencyChanged != null )
                    {
                        factory.OnEfficiencyChanged( factory, factory.EfficiencyLevel );
                    }
                }
            }
        }
    }

    private void OnPlanetLevelChanged( Planet sender, int level )
    {
        if( OnEfficiencyChanged != null )
        {
            OnEfficiencyChanged( this, EfficiencyLevel );
        }
    }

    public void MoveTo( Vector2Int newPosition )
    {
        // Does nothing without a surface, for a position out of range, or when the target is the
        // current tile.
        if( m_planetSurface && m_planetSurface.IsInRange( newPosition ) && newPosition != Position )
        {
            Factory otherFactory = m_planetSurface.GetFactoryAt( newPosition );
            Vector2Int initialPosition = Position;

            // Both positions are set before either notification. For example, A at (1,0) moving
            // onto B at (2,0) first puts B at (1,0), so listeners never see two factories on one
            // tile.
            Position = newPosition;

            if( otherFactory != null )
            {
                otherFactory.Position = initialPosition;
                otherFactory.NotifyFactoryMoved( newPosition, initialPosition );
            }

            NotifyFactoryMoved( initialPosition, newPosition );
        }
    }

    private void NotifyFactoryMoved( Vector2Int previousPosition, Vector2Int newPosition )
    {
        // The surface updates its own records before the event, so handlers see the new layout.
        m_planetSurface.NotifyFactoryMoved( this, previousPosition, newPosition );

        if( OnFactoryMoved != null )
        {
            OnFactoryMoved( this, new FactoryMovedEventArgs( this, previousPosition, newPosition ) );
        }
    }

    public void GetInputs( IList<ResourceData> buffer )
    {
        // Only a recipe has inputs; a factory making a plain resource adds nothing. The buffer is
        // appended to, not cleared.
        RecipeData recipe = Produces as RecipeData;

        if( recipe != null )
        {
            foreach( RecipeData.RecipeComponent component in recipe.Inputs )
            {
                buffer.Add( component.Resource );
            }
        }
    }

    public void GetOutputs( IList<ResourceData> buffer )
    {
        RecipeData recipe = Produces as RecipeData;

        if( recipe != null )
        {
            foreach( RecipeData.RecipeComponent component in recipe.Outputs )
            {
                buffer.Add( component.Resource );
            }
        }
        else
        {
            // A plain resource is its own single output.
            ResourceData resource = Produces as ResourceData;

            if( resource != null )
            {
                buffer.Add( resource );
            }
        }
    }

    /// <summary>
    /// The item this factory produces.
    /// </summary>
    [Tooltip( "The item this factory produces." )]
    public Produceable Produces;

    private Planet m_planet;
    private PlanetSurface m_planetSurface;

    /// <summary>
    /// Stays -1 until the factory first produces or a save is loaded.
    /// </summary>
    private float m_lastProducedTimestamp = -1.0f;
    /// <summary>
    /// False on a new factory; Start or PostLoad sets it, so a free tile is picked at most once.
    /// </summary>
    private bool m_hasGenerated;
    private Inventory m_targetInventory;

    private Action<ResourceData> m_notifyItemProduced;

    public event Action<Factory, EfficiencyLevel> OnEfficiencyChanged;
    public event Action<Factory, FactoryMovedEventArgs> OnFactoryMoved;
    public event Action<Factory, Produceable> OnProduceableProduced;
    public event Action<Factory, ResourceData> OnItemProduced;

    /// <summary>
    /// Shared by all factories and read by every EfficiencyLevel getter.
    /// </summary>
    private static bool s_fastProductionCheat = false;

}
