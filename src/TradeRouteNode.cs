/*
 * Represents one stop of a trade route, drawn as a ring around a planet. It can also be a pending
 * node that follows the mouse until it is committed to a planet. Every node registers in the
 * static Instances list. Several nodes on one planet are stacked outward by their order in that
 * list, and the planet's OnRouteNodesChanged event makes them all redraw their rings. CanCommit
 * and Commit check placement against the neighbouring nodes and raycast for blocking objects.
 * Import and export policy lists are saved, loaded and kept mutually exclusive through
 * AddToPolicy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public class TradeRouteNode : Selectable, ISaveLoadable
{
    /// <summary>
    /// Holds the node's planet. A null value means the node is still pending placement.
    /// </summary>
    private SelectorProperty<Planet> m_planet = new SelectorProperty<Planet>();
    [Tooltip("The minimum width of the selection ring collision.")]
    public float MinimumCollisionWidth = 0.12f;
    [Tooltip("Buffer added to the radius when checking for mouse proximity.")]
    public float MouseProximityBuffer = 0.5f;
    public GameObject AddNodeTab;
    public GameObject DeleteNodeTab;
    public float MouseProxTweenDuration = 0.5f;
    private Collider2D m_addNodeCollider;
    private Collider2D m_deleteNodeCollider;
    public SpriteMask CenterMask;
    public AnimationCurve MouseProxTweenCurve;
    public GlobalColor DeselectedPopulatedColor;
    public GlobalColor DeselectedUnpopulatedColor;
    /// <summary>
    /// Runs from 0, tabs hidden, to 1, tabs fully out. It drives both the tab positions and whether
    /// the tab colliders are enabled.
    /// </summary>
    private float m_mouseProxTweenProgress;

    /// <summary>
    /// Filled in Awake and emptied in OnDestroy. Its order decides how far out each node on a
    /// shared planet is drawn.
    /// </summary>
    public static List<TradeRouteNode> Instances = new List<TradeRouteNode>();
    /// <summary>
    /// Holds only three hits, so an obstruction check looks at no more than the first three
    /// colliders along a path.
    /// </summary>
    private static RaycastHit2D[] s_raycastBuffer = new RaycastHit2D[3];
    private static int s_blockingLayerMask; // Initialized at runtime
    private static int s_isErrorHash;
    private static int s_isBeingPlacedHash;

    public List<ResourceData> Exports = new List<ResourceData>();
    public List<ResourceData> Imports = new List<ResourceData>();
    public Planet Planet
    {
        get { return m_planet.Value; }
        set
        {
            // Assigning the same planet does nothing, so the exports and imports survive.
            if (m_planet.Value == value)
                return;

            Planet oldValue = m_planet.Value;
            Planet newValue = value;
            m_planet.Value = newValue;

            if (newValue != null)
            {
                // The node is moved to the planet's x and y while keeping its own z. Its export
                // and import lists are then emptied. The planet's event fires so every node on it,
                // this one included, recomputes its ring.
                newValue.OnRouteNodesChanged += OnPlanetRoutesChanged;

                Vector3 pos = transform.position;
                pos.x = newValue.transform.position.x;
                pos.y = newValue.transform.position.y;
                transform.position = pos;

                InitializePlanet();

                if (newValue.OnRouteNodesChanged != null)
                    newValue.OnRouteNodesChanged(newValue);
            }
            if (oldValue != null)
            {
                // The old planet's event fires before this node unsubscribes. The remaining nodes
                // there then move inward, and this node still hears the change once more.
                if (oldValue.OnRouteNodesChanged != null)
                    oldValue.OnRouteNodesChanged(oldValue);

                oldValue.OnRouteNodesChanged -= OnPlanetRoutesChanged;
            }

            m_animator.SetBool(s_isBeingPlacedHash, Planet == null);
        }
    }

    public SelectorProperty<Planet> PlanetProperty { get { return m_planet; } }

    public event Action<TradeRouteNode, GoodsPolicyChangedArgs> OnPolicyChanged;

    public float DisplayRadius
    {
        get
        {
            // Each earlier node on the same planet pushes the ring out by one increment. The first
            // node (index 0) sits at PlanetRadius plus OrbitHeight. The third (index 2) sits two
            // increments further out.
            float result = this.PlanetRadius + GlobalManager.Instance.GlobalData.OrbitHeight;

            int index = GetIndexForPlanet(Planet, this);
            if (index > 0)
            {
                result += index * GlobalManager.Instance.GlobalData.MultipleRouteRadiusIncrement;
            }

            return result;
        }
    }
    public event Action<TradeRouteNode, float> OnDisplayRadiusChanged;
    public float PlanetRadius
    {
        get
        {
            // A pending node has no planet, so it uses a fixed radius.
            return Planet != null ? Planet.Radius : 0.44f;
        }
    }
    public int LegIndex
    {
        get
        {
            return ParentRoute.Nodes.IndexOf(this);
        }
    }

    public bool IsPending { get { return Planet == null; } }
    
    public UI.Field.TradeRouteLinkDisplay PreviousLink { get; set; }
    public UI.Field.TradeRouteLinkDisplay NextLink { get; set; }

    [RuntimeInitializeOnLoadMethod]
    private static void StaticInit()
    {
        // Computed once at startup, so calls made every frame avoid looking up strings.
        s_blockingLayerMask = LayerMask.GetMask("Blocking");
        s_isErrorHash = Animator.StringToHash("IsError");
        s_isBeingPlacedHash = Animator.StringToHash("IsBeingPlaced");
    }

    public LineRenderer LineRenderer { get; private set; }

    private TradeRoute m_parentRoute;
    public TradeRoute ParentRoute 
    {
        get
        {
            return m_parentRoute;
        }
        private set
        {
            // The old route's events are dropped before the new one's are attached, so a node
            // never reacts to two routes at once.
            if (m_parentRoute)
            {
                m_parentRoute.OnShipsChanged -= OnParentShipsChanged;
                m_parentRoute.OnNodesChanged -= OnParentNodesChanged;
            }
            m_parentRoute = value;
            if (m_parentRoute)
            {
                m_parentRoute.OnShipsChanged += OnParentShipsChanged;
                m_parentRoute.OnNodesChanged += OnParentNodesChanged;
            }
        }
    }
    private GlobalColorLerper m_colorLerper;
    
    /// <summary>
    /// The layout is the planet reference, then the export count and exports, then the import count
    /// and imports. Load must read the fields in this same order.
    /// </summary>
    public void Save(SaveWriter writer)
    {
        writer.WriteReference(Planet);
        writer.Write(Exports.Count);
        foreach (var export in Exports)
        {
            writer.WriteScriptableObject(export);
        }
        writer.Write(Imports.Count);
        foreach (var import in Imports)
        {
            writer.WriteScriptableObject(import);
        }
    }

    public void Load(SaveReader reader)
    {
        // Setting the planet first matters: a new planet clears both lists in the setter. The
        // explicit Clear calls below also cover the case where the planet did not change. Entries
        // that fail to resolve are skipped, so a loaded list can be shorter than its saved count.
        Planet = reader.ReadReference<Planet>();
        int exportCount = reader.ReadInt32();
        Exports.Clear();
        for (int i = 0; i < exportCount; i++)
        {
            var export = reader.ReadScriptableObject<ResourceData>();
            if (export)
            {
                Exports.Add(export);
            }
        }
        int importCount = reader.ReadInt32();
        Imports.Clear();
        for (int i = 0; i < importCount; i++)
        {
            var import = reader.ReadScriptableObject<ResourceData>();
            if (import)
            {
                Imports.Add(import);
            }
        }
    }

    public void PostLoad()
    {
    }

    public override Selectable SelectableParent
    {
        get { return ParentRoute; }
    }

    /// <summary>
    /// Returns the zero-based position of find among nodes with the given planet, in Instances
    /// order. For example, with [A on P, B on Q, C on P], finding C on P returns 1. The result is
    /// -1 when find is not in the list.
    /// </summary>
    public static int GetIndexForPlanet(Planet planet, TradeRouteNode find)
    {
        var index = -1;
        foreach (var node in Instances)
        {
            if (node.Planet == planet)
                index++;

            if (node == find)
                return index;
        }
        return -1;
    }
    
    /// <summary>
    /// Appends to the caller's buffer without clearing it first.
    /// </summary>
    public static void GetNodesForPlanet(Planet planet, List<TradeRouteNode> buffer)
    {
        foreach (var node in Instances)
        {
            if (node.Planet == planet)
                buffer.Add(node);
        }
    }
    
    protected override void Awake()
    {
        base.Awake();
        LineRenderer = GetComponent<LineRenderer>();
        ParentRoute = GetComponentInParent<TradeRoute>();
        m_colorLerper = GetComponent<GlobalColorLerper>();
        m_addNodeCollider = AddNodeTab.GetComponentInChildren<Collider2D>();
        m_deleteNodeCollider = DeleteNodeTab.GetComponentInChildren<Collider2D>();
        // Registering before UpdateRing lets DisplayRadius count this node in its planet's
        // stacking order.
        Instances.Add(this);
        UpdateRing();
        m_animator.SetBool(s_isBeingPlacedHash, Planet == null);
    }
    
    protected override void Start()
    {
        base.Start();
        UpdateAddNodeVisibility();
        UpdateDeleteNodeVisibility();
        UpdateColor();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Instances.Remove(this);
        // Clearing the planet makes the remaining nodes on it shrink their rings. Clearing the
        // route detaches the event handlers.
        Planet = null;
        ParentRoute = null;
    }

    protected override void Update()
    {
        base.Update();

        if (Planet == null)
        {
            UpdateAsPendingNode();
        }
        else
        {
            m_animator.SetBool(s_isErrorHash, false);
        }

        // The tabs extend while a placed, selected node has the mouse within its ring plus the
        // buffer, and retract otherwise. With a duration of 0.5 and 0.1 s frames, the progress
        // changes by 0.2 per frame, so it takes 5 frames.
        float radius = DisplayRadius + MouseProximityBuffer;
        Vector2 mpos = InGameManager.Instance.MouseWorldPosition;
        float dist2 = ((Vector2)transform.position - mpos).sqrMagnitude;

        if (Planet != null && dist2 <= radius * radius && this.IsSelectedInHierarchy)
        {
            if (m_mouseProxTweenProgress < 1)
            {
                m_mouseProxTweenProgress = Mathf.Min(1, m_mouseProxTweenProgress + Time.deltaTime / MouseProxTweenDuration);
                UpdateTabPositions();
            }
        }
        else if (m_mouseProxTweenProgress > 0)
        {
            m_mouseProxTweenProgress = Mathf.Max(0, m_mouseProxTweenProgress - Time.deltaTime / MouseProxTweenDuration);
            UpdateTabPositions();
        }
    }

    private void OnParentShipsChanged(TradeRoute sender)
    {
        UpdateColor();
    }

    private void UpdateColor()
    {
        // The Color1 lerp target depends on whether the parent route currently has any ships.
        m_colorLerper.Color1 = ParentRoute.Spaceships.Count > 0 ? DeselectedPopulatedColor : DeselectedUnpopulatedColor;
    }

    public void UpdateAsPendingNode()
    {
        var hover = HoveredObject as Planet;
        // A pending node snaps to a hovered planet and otherwise follows the mouse. Its own z is
        // kept, the links are redrawn, and the error flag shows whether placement would be allowed
        // there.
        var position = hover != null ? hover.transform.position : InGameManager.Instance.MouseWorldPosition;
        position.z = transform.position.z;
        transform.position = position;

        if (PreviousLink != null)
            PreviousLink.UpdatePosition();
        if (NextLink != null)
            NextLink.UpdatePosition();

        // if the node is not able to commit  show an error
        if (!CanCommit(hover, position))
        {
            m_animator.SetBool(s_isErrorHash, true);
        }
        else
        {
            m_animator.SetBool(s_isErrorHash, false);
        }
    }

    private void OnParentNodesChanged(TradeRoute sender, System.ComponentModel.ListChangedEventArgs args)
    {
        UpdateAddNodeVisibility();
    }

    public void UpdateAddNodeVisibility()
    {
        if (AddNodeTab == null)
            return;

        // The add tab shows only on the first or last node, once placed, and while the route has
        // room. With three nodes and a MaxNodes of 5, indexes 0 and 2 show it and index 1 does
        // not.
        int index = ParentRoute.IndexOf(this);
        bool validIndex = index == 0 || index == ParentRoute.Nodes.Count - 1;
        bool populated = Planet != null;
        bool capped = ParentRoute.Nodes.Count >= ParentRoute.MaxNodes;

        AddNodeTab.SetActive(validIndex && populated && !capped);
    }

    private void UpdateDeleteNodeVisibility()
    {
        if (DeleteNodeTab == null)
            return;

        bool populated = Planet != null;
        DeleteNodeTab.SetActive(populated);
    }

    public override bool Delete()
    {
        base.Delete();

        ParentRoute.RemoveNode(this);

        return true;
    }

    public bool CanCommit(Planet planet, Vector3 position)
    {
        // otherIndex is the route's index for the target planet. A value of 0 or more is treated
        // as the planet already being on the route.
        int thisIndex = this.ParentRoute.IndexOf(this);
        int otherIndex = this.ParentRoute.IndexOf(planet);

        // if adding a new node in between the first and last, this is a special case
        if ((thisIndex == 0 && otherIndex == ParentRoute.Nodes.Count - 1) || (thisIndex == ParentRoute.Nodes.Count - 1 && otherIndex == 0))
        {
            // we need atleast 1 existing node in the route to have a loop
            if (ParentRoute.Nodes.Count <= 1)
                return false;
        }
        else if (otherIndex >= 0)
        {
            // New node is already in the route
            return false;
        }

        // if the next or previous node is the same planet, this node cannot commit
        TradeRouteNode prev = ParentRoute.NavigateRaw(this, -1);
        if (prev != null)
        {
            if (prev.Planet == planet)
                return false;

            if (prev.IsPathObstructedTo(planet, position))
                return false;
        }

        TradeRouteNode next = ParentRoute.NavigateRaw(this, +1);
        if (next != null)
        {
            if (next.Planet == planet)
                return false;

            if (next.IsPathObstructedTo(planet, position))
                return false;
        }

        return true;
    }

    public bool Commit(Planet planet)
    {
        if (planet == null)
            throw new ArgumentNullException("planet");

        if (this.Planet != null)
            throw new InvalidOperationException("Node is not pending");

        // A rejected placement plays the invalid-route sound and leaves the node pending.
        if (!CanCommit(planet, planet.transform.position))
        {
            GlobalManager.Instance.UiAudioSource.PlayOneShot(GlobalManager.Instance.GlobalData.InvalidRouteAudio);
            return false;
        }

        int thisIndex = this.ParentRoute.IndexOf(this);
        int otherIndex = this.ParentRoute.IndexOf(planet);

        // if adding a new node in between the first and last, this is a special case
        if ((thisIndex == 0 && otherIndex == ParentRoute.Nodes.Count - 1) || (thisIndex == ParentRoute.Nodes.Count - 1 && otherIndex == 0))
        {
            // In the loop case the pending node is removed and the route is switched to looping,
            // so the planet is never added twice.
            Delete();
            ParentRoute.LoopType = LoopBehavior.Loop;
        }
        else
        {
            Planet = planet;
        }

        // After a commit, the links on both sides become blocking and are redrawn at the final
        // position.
        if (PreviousLink)
        {
            PreviousLink.SetBlocking(true);
            PreviousLink.UpdatePosition();
        }
        if (NextLink)
        {
            NextLink.SetBlocking(true);
            NextLink.UpdatePosition();
        }

        UpdateAddNodeVisibility();
        UpdateDeleteNodeVisibility();

        return true;
    }

    private void InitializePlanet()
    {
        // Clear exports / imports
        Exports.Clear();
        // The policy lists belong to one planet, so changing the planet starts them empty.
        Imports.Clear();
    }

    public override string GetDisplayName()
    {
        return this.ParentRoute.GetDisplayName();
    }

    /// <summary>
    /// Checks if there are any blocking objects between the <see cref="Planet"/> of this <see cref="TradeRouteNode"/>
    /// and the <see cref="Planet"/> of <paramref name="other"/>, while taking the directionality of the route into consideration.
    /// </summary>
    public bool IsPathObstructedTo(TradeRouteNode other)
    {
        if (other == null)
            throw new ArgumentNullException(nameof(other));
        return this.IsPathObstructedTo(other.Planet);
    }

    /// <summary>
    /// Checks if there are any blocking objects between the position of this <see cref="TradeRouteNode"/> and the given <see cref="Planet"/>,
    /// while taking the directionality of the route into consideration.
    /// </summary>
    public bool IsPathObstructedTo(Planet other)
    {
        if (other == null)
            throw new ArgumentNullException(nameof(other));
        return this.IsPathObstructedTo(other, other.transform.position);
    }

    /// <summary>
    /// Checks if there are any blocking objects between the position of this <see cref="TradeRouteNode"/> and the given world space position,
    /// while taking the directionality of the route into consideration.
    /// </summary>
    public bool IsPathObstructedTo(Planet other, Vector3 position)
    {
        // The ray starts at this node's planet, so this node must have a planet. It runs only as
        // far as the target, on the Blocking layer.
        var from = Planet.transform.position;

        float dist = (position - from).magnitude;
        int count = Physics2D.RaycastNonAlloc(from, position - from, s_raycastBuffer, dist, s_blockingLayerMask);

        for (var i = 0; i < count; i++)
        {
            var hit = s_raycastBuffer[i].collider.gameObject;

            // Hits on either end planet are ignored. The first other hit shows an error marker at
            // the hit point and reports an obstruction.
            if (hit == this.Planet.gameObject)
            {
                // if this node's Planet is the blocking object, it's not a problem
                continue;
            }
            else if (other != null && hit == other.gameObject)
            {
                // if the other node's Planet is the blocking object, it's not a problem
                continue;
            }

            // something else is in the way
            ConnectionRaycastErrorMarker.Instance.Show(s_raycastBuffer[i].point);
            return true;
        }
        return false;
    }

    public bool AddToPolicy(GoodsPolicy policy, ResourceData resource)
    {
        List<ResourceData> list = this.GetPolicyList(policy);
        // Adding a resource that is already present does nothing and returns false. A successful
        // add removes the resource from the opposite list. Listeners receive the add event and
        // then, if the resource was removed from the other list, a remove event. Through these
        // methods a resource is never both imported and exported.
        if (!list.Contains(resource))
        {
            list.Add(resource);

            if (this.OnPolicyChanged != null)
                this.OnPolicyChanged(this, new GoodsPolicyChangedArgs(policy, resource, true));

            GoodsPolicy oppositePolicy = policy == GoodsPolicy.Export ? GoodsPolicy.Import : GoodsPolicy.Export;
            list = this.GetPolicyList(oppositePolicy);
            if (list.Remove(resource))
            {
                if (this.OnPolicyChanged != null)
                    this.OnPolicyChanged(this, new GoodsPolicyChangedArgs(oppositePolicy, resource, false));
            }

            return true;
        }
        return false;
    }

    public bool RemoveFromPolicy(GoodsPolicy policy, ResourceData resource)
    {
        List<ResourceData> list = GetPolicyList(policy);
        if (list.Remove(resource))
        {
            if (this.OnPolicyChanged != null)
                this.OnPolicyChanged(this, new GoodsPolicyChangedArgs(policy, resource, false));
            return true;
        }
        return false;
    }

    public List<ResourceData> GetPolicyList(GoodsPolicy policy)
    {
        // Any policy value other than Import or Export throws.
        switch (policy)
        {
            case GoodsPolicy.Import: return Imports;
            case GoodsPolicy.Export: return Exports;
        }
        throw new NotImplementedException("GoodsPolicy." + policy.ToString());
    }

    protected override bool CanSelect(Vector3 mouseWorld)
    {
        mouseWorld.z = transform.position.z;
        var dist2 = (mouseWorld - transform.position).sqrMagnitude;

        // Only clicks outside the ring's inner edge can select the node. The inner edge is
        // DisplayRadius minus the larger of MinimumCollisionWidth and the line width. For example,
        // a radius of 1.0 with a width of 0.12 rejects a click at 0.5 and passes one at 0.95 to
        // the base check.
        var displayRadius = this.DisplayRadius - Mathf.Max(MinimumCollisionWidth, LineRenderer.startWidth);
        return dist2 > displayRadius * displayRadius && base.CanSelect(mouseWorld);
    }

    private void OnPlanetRoutesChanged(Planet sender)
    {
        UpdateRing();
    }
    
    private void UpdateRing()
    {
        var ring = GetComponent<CircleRenderer>();
        var radius = this.DisplayRadius;
        // Work is done only when the radius actually changed. The center mask is then scaled to
        // the ring's diameter and the tabs are moved to the new edge.
        if (radius != ring.Radius)
        {
            ring.Radius = radius;

            if (this.OnDisplayRadiusChanged != null)
                this.OnDisplayRadiusChanged(this, radius);

            CenterMask.transform.localScale = new Vector3(radius * 2, radius * 2, 1f);

            UpdateTabPositions();
        }
    }

    private void UpdateTabPositions()
    {
        // The tabs sit up to 0.3 inside the ring edge. If the curve gives 0 at progress 0 and 1 at
        // progress 1, the offset runs from DisplayRadius minus 0.3 out to DisplayRadius.
        var buttonOffset = DisplayRadius + ((MouseProxTweenCurve.Evaluate(m_mouseProxTweenProgress) - 1) * 0.3f);

        // The tabs become clickable only once they are at least halfway out.
        m_addNodeCollider.enabled = m_deleteNodeCollider.enabled = m_mouseProxTweenProgress >= 0.5f;

        if (AddNodeTab)
        {
            AddNodeTab.transform.GetChild(0).localPosition =
                new Vector3(0, buttonOffset);
        }
        if (DeleteNodeTab)
        {
            DeleteNodeTab.transform.GetChild(0).localPosition =
                new Vector3(0, buttonOffset);
        }
    }
}
