/*
 * Flies a ship around the nodes of its trade route. In Travel state it steers toward the point
 * where its path touches the orbit circle of the destination planet, and passing that point puts
 * it into Orbit. While orbiting it loads and unloads cargo on timers and leaves at the best
 * heading toward the next node once nothing is left to move. The owner's multipliers scale speed,
 * turning and cargo capacity. Load restores the route and node index, and PostLoad turns them back
 * into node references, so PostLoad must run after Load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

public class Spaceship : Selectable, IOwned, ISaveLoadable
{
    /// <summary>
    /// FormerlySerializedAs(nameof(DisplayName)) keeps values that were serialized under the field
    /// name "DisplayName".
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs(nameof(DisplayName))]
    private string m_displayName = "Spaceship";

    // Serialized.
    private SpaceshipData m_type;
    /// <summary>
    /// The setter does work only when the value changes. It swaps the visuals prefab, copies the
    /// type's name, refreshes capacity and speed, then raises OnShipTypeChanged. m_type is assigned
    /// first because Capacity and Speed read it.
    /// </summary>
    public SpaceshipData Type
    {
        get
        {
            return m_type;
        }
        set
        {
            if (m_type != value)
            {
                m_type = value;

                // Visuals.
                if (m_visualsObject)
                {
                    Destroy(m_visualsObject);
                }
                if (m_type && m_type.SelectVisuals())
                {
                    m_visualsObject = Instantiate(m_type.VisualsPrefab, transform);
                }

                // This overwrites any custom name. Load sets Type before DisplayName so that the
                // saved name wins.
                DisplayName = m_type.DisplayName;

                // Properties that depend on the ship type and its owner.
                CheckCapacityChanged();
                NotifyMoveSpeedChanged();

                if (OnShipTypeChanged != null)
                {
                    OnShipTypeChanged(this, m_type);
                }
            }
        }
    }

    public event Action<Spaceship, SpaceshipData> OnShipTypeChanged;

    public event Action<Spaceship, int> OnCapacityChanged;

    public event Action<Spaceship, float> OnMoveSpeedChanged;

    public int SunkCost { get; set; }

    public string DisplayName
    {
        get
        {
            return m_displayName;
        }
        set
        {
            if (m_displayName != value)
            {
                m_displayName = value;
                IDisplayNameUtilities.NotifyDisplayNameChanged(this);
            }
        }
    }

    private Company m_owner;
    /// <summary>
    /// Moves registration and the technology subscription from the old company to the new one.
    /// Capacity and speed are only recomputed when a non-null owner is assigned.
    /// </summary>
    public Company Owner
    {
        get
        {
            return m_owner;
        }
        set
        {
            if (m_owner != value)
            {
                if (m_owner != null)
                {
                    m_owner.UnregisterObject(this);
                    m_owner.OnTechnologyChanged -= OnOwnerTechnologyChanged;
                }

                m_owner = value;

                if (m_owner != null)
                {
                    m_owner.RegisterObject(this);
                    m_owner.OnTechnologyChanged += OnOwnerTechnologyChanged;

                    CheckCapacityChanged();
                    NotifyMoveSpeedChanged();
                }
            }
        }
    }

    public float Speed
    {
        get
        {
            // Worked example: a BaseSpeed of 2 with a multiplier of 1.5 moves the ship 3 units per
            // second in Update.
            return Type.BaseSpeed * m_owner.ShipMoveSpeedMultiplier;
        }
    }

    public float TurnSpeed
    {
        get
        {
            return Type.TurnSpeed * m_owner.ShipMoveSpeedMultiplier;
        }
    }

    /// <summary>
    /// With no owner the type's raw capacity is used. Otherwise the scaled value is rounded: 10 *
    /// 1.25 = 12.5 gives 12, because Mathf.RoundToInt rounds halves to the even integer.
    /// </summary>
    public int Capacity
    {
        get
        {
            if (!m_owner)
            {
                return m_type.Capacity;
            }
            return Mathf.RoundToInt(Type.Capacity * m_owner.ShipCargoCapMultiplier);
        }
    }

    public TradeRoute CurrentRoute
    {
        get
        {
            return m_currentRoute;
        }
        // There is no equality check, so assigning the same route unregisters and then
        // re-registers the ship. This keeps the route's ship list in step with this property.
        set
        {
            if (m_currentRoute)
            {
                m_currentRoute.UnregisterSpaceship(this);
            }

            m_currentRoute = value;

            if (m_currentRoute)
            {
                m_currentRoute.RegisterSpaceship(this);
            }
        }
    }

    public enum State : byte
    {
        Travel,
        Orbit
    }

    /// <summary>
    /// Holds one target: the node, the tangent point on its orbit circle, the heading toward that
    /// point in degrees, and the last two dot products used to detect when the point is passed.
    /// </summary>
    private class DestinationInfo : ISaveLoadable
    {
        public TradeRouteNode Node;
        public Vector2 Point;
        public float Angle;

        /// <summary>
        /// These are nullable so that a crossing cannot be detected until two frames of samples
        /// exist.
        /// </summary>
        public float? CurrentDot;
        public float? PreviousDot;

        // Used to load the Node property.
        private TradeRoute m_loadedParentRoute;
        private int m_loadedNodeIndex;

        public void Clear()
        {
            Node = null;
            Point = Vector3.zero;
            Angle = 0.0f;
            CurrentDot = PreviousDot = null;
        }

        /// <summary>
        /// The ship moves along transform.right, so a positive dot means the point is ahead and
        /// zero or negative means it is level or behind.
        /// </summary>
        public void UpdateDots(Transform transform)
        {
            PreviousDot = CurrentDot;

            Vector3 destinationCurrentVector = Point - (Vector2)transform.position;
            CurrentDot = Vector2.Dot(destinationCurrentVector, transform.right);
        }

        /// <summary>
        /// Finds where a line from the ship touches the circle of radius PlanetRadius +
        /// orbitHeight. Asin(height / distance) is the angle between the line to the planet and the
        /// tangent line, for example Asin(1 / 2) = 30 degrees. The point lies at a right angle to
        /// that heading, so the ship passes with the planet on its left and orbits
        /// counterclockwise.
        /// </summary>
        public void CalculateTangents(Transform transform, float orbitHeight)
        {
            if (!Node || !Node.Planet)
            {
                return;
            }

            Vector2 planetPosition = Node.Planet.transform.position;
            Vector2 startToPlanet = planetPosition - (Vector2)transform.position;
            float startToPlanetMagnitude = startToPlanet.magnitude;
            float height = Node.PlanetRadius + orbitHeight;

            float tangentPointAngle = Mathf.Asin(height / startToPlanetMagnitude);

            float pointAngle = Mathf.Atan2(startToPlanet.y, startToPlanet.x) - tangentPointAngle;
            Point = new Vector2(height * Mathf.Sin(pointAngle), height * -Mathf.Cos(pointAngle)) + planetPosition;

            // Calculate the angle.
            Vector2 startToDestination = Point - (Vector2)transform.position;
            // The angle is kept in degrees because Update feeds it to MoveTowardsAngle along with
            // eulerAngles.z.
            Angle = Mathf.Atan2(startToDestination.y, startToDestination.x) * Mathf.Rad2Deg;
        }

        /// <summary>
        /// Draws debug for this destination.
        /// </summary>
        public void DrawDebug(Transform transform, float alpha)
        {
            if (!Node)
            {
                return;
            }

            // White goes to the tangent point, cyan to the planet, and blue from the planet to the
            // point. The alpha separates the main destination from the orbit destination.
            Debug.DrawLine(transform.position, Point, new Color(1.0f, 1.0f, 1.0f, alpha));

            Vector2 planetPosition = Node.Planet.transform.position;
            Debug.DrawLine(transform.position, planetPosition, new Color(0.0f, 1.0f, 1.0f, alpha));
            Debug.DrawLine(planetPosition, Point, new Color(0.0f, 0.0f, 1.0f, alpha));
        }

        public void Save(SaveWriter writer)
        {
            // A missing node is written as a null route and an index of -1. PostLoad then restores
            // it as null.
            writer.WriteReference(Node ? Node.ParentRoute : null);
            writer.Write(Node ? Node.LegIndex : -1);
            writer.Write(Point);
            writer.Write(Angle);
        }

        public void Load(SaveReader reader)
        {
            m_loadedParentRoute = reader.ReadReference<TradeRoute>();
            m_loadedNodeIndex = reader.ReadInt32();
            Point = reader.ReadVector2();
            Angle = reader.ReadSingle();
        }

        public void PostLoad()
        {
            // The saved index is used directly as a position in Nodes.
            Node = m_loadedParentRoute ? m_loadedParentRoute.Nodes[m_loadedNodeIndex] : null;
        }
    }

    /// <summary>
    /// The node being travelled to or orbited.
    /// </summary>
    private DestinationInfo m_destination = new DestinationInfo();

    /// <summary>
    /// While orbiting, this holds the node after the current one. Its dot products decide when to
    /// leave orbit.
    /// </summary>
    private DestinationInfo m_orbitDestination = new DestinationInfo();

    private GameObject m_visualsObject;

    // Using and setting of the current route should be avoided and its CurrentRoute should be used instead for points of integrity.
    private TradeRoute m_currentRoute;

    /// <summary>
    /// An index into CurrentRoute.Nodes. m_currentRouteReverse gives the walking direction and is
    /// flipped by Backtrack wrapping.
    /// </summary>
    private int m_currentRouteNode;
    private bool m_currentRouteReverse;

    private State m_currentState;

    /// <summary>
    /// Rotating start offsets, so that successive transfers cycle through stacks instead of always
    /// taking the first match.
    /// </summary>
    private int m_itemLoadOffset;
    private int m_itemUnloadOffset;

    /// <summary>
    /// Countdowns in seconds, drained at ShipLoadSpeedMultiplier times real time.
    /// </summary>
    private float m_loadItemTimer;
    private float m_unloadItemTimer;

    private Inventory m_inventory;

    /// <summary>
    /// The write order here must match the read order in Load exactly.
    /// </summary>
    public void Save(SaveWriter writer)
    {
        writer.WriteScriptableObject(m_type);
        writer.Write(DisplayName);
        writer.WriteReference(Owner);
        writer.WriteReference(CurrentRoute);
        writer.Write(m_currentRouteNode);
        writer.Write(m_currentRouteReverse);
        writer.Write((byte)m_currentState);
        writer.Write(m_itemLoadOffset);
        writer.Write(m_itemUnloadOffset);
        m_destination.Save(writer);
        m_orbitDestination.Save(writer);
        writer.Write(m_loadItemTimer);
        writer.Write(m_unloadItemTimer);
        writer.Write(SunkCost);
    }

    /// <summary>
    /// Type, Owner and CurrentRoute go through their setters, so visuals, company registration and
    /// route registration are rebuilt during loading.
    /// </summary>
    public void Load(SaveReader reader)
    {
        Type = reader.ReadScriptableObject<SpaceshipData>();
        DisplayName = reader.ReadString();
        Owner = reader.ReadReference<Company>();
        CurrentRoute = reader.ReadReference<TradeRoute>();
        m_currentRouteNode = reader.ReadInt32();
        m_currentRouteReverse = reader.ReadBoolean();
        m_currentState = (State)reader.ReadByte();
        m_itemLoadOffset = reader.ReadInt32();
        m_itemUnloadOffset = reader.ReadInt32();
        m_destination.Load(reader);
        m_orbitDestination.Load(reader);
        m_loadItemTimer = reader.ReadSingle();
        m_unloadItemTimer = reader.ReadSingle();
        if (reader.Metadata.Version < 2)
        {
            // Earlier versions did not have SunkCost, so use its base cost.
            SunkCost = m_type.Cost;
        }
        else
        {
            SunkCost = reader.ReadInt32();
        }
    }

    /// <summary>
    /// Nodes are resolved first, then CurrentDot is seeded from the loaded position. The first
    /// Update then has a previous sample and can detect a crossing at once.
    /// </summary>
    public void PostLoad()
    {
        m_destination.PostLoad();
        m_destination.UpdateDots(transform);

        m_orbitDestination.PostLoad();
        m_orbitDestination.UpdateDots(transform);
    }

    protected override void Awake()
    {
        base.Awake();

        // CheckCapacityChanged reads m_inventory, so Type and Owner must not be set before Awake
        // has run.
        m_inventory = GetComponent<Inventory>();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Free up the slot the owner as the spaceship no longer counts towards those things.
        Owner = null;
    }

    /// <summary>
    /// Each frame: turn, move, handle a missing route or destination, run the state logic, then
    /// refresh the tangent points.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        Transform t = transform;
        Vector3 angle = t.rotation.eulerAngles;
        // MoveTowardsAngle takes the short way around the circle. Going from 350 to 10 degrees
        // turns +20, not -340.
        t.rotation = Quaternion.AngleAxis(Mathf.MoveTowardsAngle(angle.z, m_destination.Angle, TurnSpeed * Time.deltaTime), Vector3.forward);
        if (m_destination.Node)
        {
            // The ship only advances while it has a node. Without one it turns in place.
            t.position += t.right * Speed * Time.deltaTime;
            m_destination.UpdateDots(t);
        }

        // Handle cases where destination is not valid.
        if (CurrentRoute == null)
        {
            // Delete refunds SunkCost to the owner, so losing the route gives the money back.
            Delete();
            return;
        }
        if (m_destination.Node == null)
        {
            SetNextDestination();
        }

        // Check if we're in an orbital departure region.
        switch (m_currentState)
        {
            case State.Travel:
                {
                    // Just crossed the destination point.
                    if (m_destination.PreviousDot.HasValue && m_destination.PreviousDot > 0.0f && m_destination.CurrentDot <= 0.0f)
                    {
                        EnterOrbit();
                    }
                    break;
                }
            case State.Orbit:
                {
                    UpdateLoadItem(m_destination.Node);
                    UpdateUnloadItem(m_destination.Node);

                    // This keeps the sample from two frames ago. Leaving needs a peak: the dot
                    // rose and then stopped rising. For example, samples 3, 5 and 4 pass the test
                    // because 5 > 3 and 4 <= 5.
                    float? previousOrbitDot = m_orbitDestination.PreviousDot;
                    m_orbitDestination.UpdateDots(t);

                    // Just crossed the destination point while going in the correct direction.
                    if (m_orbitDestination.PreviousDot.HasValue && previousOrbitDot.HasValue)
                    {
                        // CurrentDot > 0 requires the next node's point to be ahead, not behind.
                        if (m_orbitDestination.CurrentDot > 0.0f && m_orbitDestination.PreviousDot > previousOrbitDot)
                        {
                            if (m_orbitDestination.CurrentDot <= m_orbitDestination.PreviousDot && CanDepart(m_destination.Node))
                            {
                                SetNextDestination();
                            }
                        }
                    }

                    // Don't forget to calculate the orbit destination's tangents.
                    m_orbitDestination.CalculateTangents(t, GlobalManager.Instance.GlobalData.OrbitHeight);

                    break;
                }
            default:
                break;
        }

        // Calculate this every frame because the planet will move around continuously.
        m_destination.CalculateTangents(t, GlobalManager.Instance.GlobalData.OrbitHeight);

        m_destination.DrawDebug(t, 1.0f);
        m_orbitDestination.DrawDebug(t, 0.5f);
    }

    public void InitializeNew()
    {
        // Type must already be set.
        SunkCost = Type.Cost;
    }

    /// <summary>
    /// The ship can leave only when no transfer remains possible in either direction at this node.
    /// </summary>
    private bool CanDepart(TradeRouteNode node)
    {
        if (GetNextLoadableItem(node) != null)
        {
            return false;
        }

        if (GetNextUnloadableItem(node) != null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Always returns true. The refund is applied before the object is destroyed.
    /// </summary>
    public override bool Delete()
    {
        if (Owner != null)
        {
            Owner.AddMoney(SunkCost, false);
        }
        Destroy(gameObject);
        return true;
    }

    /// <summary>
    /// Scans the planet's stacks starting at the offset and wrapping around. With 3 stacks and an
    /// offset of 1, the order is 1, 2, 0. Returns the first stack the node exports that the ship
    /// can take. An empty planet inventory returns null without entering the loop.
    /// </summary>
    private ItemStack GetNextLoadableItem(TradeRouteNode target)
    {
        Inventory planetInventory = target.Planet.Inventory;

        for (int i = 0, count = planetInventory.Items.Count; i < count; i++)
        {
            ItemStack item = planetInventory.Items[(i + m_itemLoadOffset) % count];
            if (target.Exports.Contains(item.Item))
            {
                // The item is exportable from the planet and the spaceship can hold more of it.
                if (m_inventory.CanAdd(item.Item))
                {
                    return item;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Mirrors the load scan over the ship's own stacks, filtered by the node's imports and the
    /// planet's room.
    /// </summary>
    private ItemStack GetNextUnloadableItem(TradeRouteNode target)
    {
        Inventory planetInventory = target.Planet.Inventory;

        for (int i = 0, count = m_inventory.Items.Count; i < count; i++)
        {
            ItemStack item = m_inventory.Items[(i + m_itemUnloadOffset) % count];
            if (target.Imports.Contains(item.Item))
            {
                // The item is importable to the planet and the planet can hold more of it.
                if (planetInventory.CanAdd(item.Item))
                {
                    return item;
                }
            }
        }

        return null;
    }

    private void UpdateLoadItem(TradeRouteNode target)
    {
        if (m_inventory != null)
        {
            Inventory planetInventory = target.Planet.Inventory;

            ItemStack itemToLoad = GetNextLoadableItem(target);
            if (itemToLoad == null)
            {
                // With nothing to move the timer is held at full LoadTime, so the next transfer
                // always waits a whole period.
                m_loadItemTimer = m_type.LoadTime;
                return;
            }
            // The loop can move several items in one long frame. Adding LoadTime back, instead of
            // resetting the timer, carries the overshoot. Example: LoadTime 0.1 and timer -0.25
            // give -0.15, -0.05, then 0.05, so three transfers.
            m_loadItemTimer -= Time.deltaTime * m_owner.ShipLoadSpeedMultiplier;

            while (itemToLoad != null && m_loadItemTimer <= 0.0f)
            {
                // The offset wraps by the planet's stack count as it stands before the removal.
                m_itemLoadOffset = (m_itemLoadOffset + 1) % planetInventory.Items.Count;

                planetInventory.Remove(itemToLoad.Item);
                m_inventory.Add(itemToLoad.Item);
                m_loadItemTimer += m_type.LoadTime;

                // Mark the planet's parent system explored as the spaceship controls the visibility.
                Owner.MarkSystemReached(target.Planet.Parent);

                // Play particle effect to indicate resources being shipped.
                InGameManager.Instance.CargoParticlePool.Allocate().GetComponent<CargoParticle>().Fire(planetInventory.transform, transform);

                // The stack is looked up again because the transfer may have emptied or filled it.
                itemToLoad = GetNextLoadableItem(target);
            }
        }
    }

    private void UpdateUnloadItem(TradeRouteNode target)
    {
        if (m_inventory != null)
        {
            Inventory planetInventory = target.Planet.Inventory;

            ItemStack itemToUnload = GetNextUnloadableItem(target);
            if (itemToUnload == null)
            {
                // Same hold-at-full-time rule as loading, using UnloadTime.
                m_unloadItemTimer = m_type.UnloadTime;
                return;
            }
            m_unloadItemTimer -= Time.deltaTime * m_owner.ShipLoadSpeedMultiplier;

            while (itemToUnload != null && m_unloadItemTimer <= 0.0f)
            {
                // Unloading wraps by the ship's own stack count.
                m_itemUnloadOffset = (m_itemUnloadOffset + 1) % m_inventory.Items.Count;

                m_inventory.Remove(itemToUnload.Item);
                planetInventory.Add(itemToUnload.Item);
                m_unloadItemTimer += m_type.UnloadTime;

                // Mark the planet's parent system explored as the spaceship controls the visibility.
                Owner.MarkSystemReached(target.Planet.Parent);

                // Play particle effect to indicate resources being shipped.
                InGameManager.Instance.CargoParticlePool.Allocate().GetComponent<CargoParticle>().Fire(transform, planetInventory.transform);

                // Looked up again after each transfer, as in loading.
                itemToUnload = GetNextUnloadableItem(target);
            }
        }
    }

    /// <summary>
    /// Places this spaceship into orbit around the planet of the provided destination and sets its destination to the next one if it exists.
    /// </summary>
    public void SpawnAtNode(TradeRouteNode node)
    {
        // Places the ship directly below the planet at orbit height. CurrentRoute must already be
        // set, because IndexOf reads it.
        transform.position = node.Planet.transform.position + (node.PlanetRadius + GlobalManager.Instance.GlobalData.OrbitHeight) * Vector3.down;
        m_currentRouteNode = CurrentRoute.Nodes.IndexOf(node);

        // Set the destination to this node, as needed by EnterOrbit().
        SetDestination(node);
        EnterOrbit();
    }

    public void SetRoute(TradeRoute route)
    {
        // Resets to the first node. An empty route leaves the destination unchanged.
        CurrentRoute = route;
        m_currentRouteNode = 0;

        // If a new route has been added.
        if (route.Nodes.Count > 0)
        {
            SetDestination(route[m_currentRouteNode]);
        }
    }

    /// <summary>
    /// Switches to Orbit and aims the orbit destination at the node that would come next.
    /// </summary>
    private void EnterOrbit()
    {
        m_currentState = State.Orbit;
        m_orbitDestination.Clear();
        // The copying overload is used, so peeking ahead never flips the real direction.
        int destinationIndex = GetNextDestinationIndex();
        m_orbitDestination.Node = CurrentRoute[destinationIndex];
        m_orbitDestination.CalculateTangents(transform, GlobalManager.Instance.GlobalData.OrbitHeight);

        // Reset these timers here instead of setting it at the end of the loads because sometimes the spaceship entered orbit and
        // completed one load before leaving orbit (terrible).
        m_loadItemTimer = Type.LoadTime;
        m_unloadItemTimer = Type.UnloadTime;
    }

    private int GetNextDestinationIndex()
    {
        // A local copy, so Backtrack wrapping here does not change m_currentRouteReverse.
        bool reverse = m_currentRouteReverse;
        return GetNextDestinationIndex(ref reverse);
    }

    /// <summary>
    /// Steps once in the current direction, wraps, then keeps stepping past pending nodes and the
    /// current node. Example: with 4 nodes, Backtrack, and current 3 going forward, 4 wraps to 2
    /// and the direction becomes reverse. With Loop, 4 wraps to 0.
    /// </summary>
    private int GetNextDestinationIndex(ref bool reverse)
    {
        // There's nowhere to go.
        if (CurrentRoute.Nodes.Count <= 1)
        {
            return 0;
        }
        // Nor while every other node is pending.
        if (CurrentRoute.Nodes.Where((node, i) => i != m_currentRouteNode).All(node => node.IsPending))
        {
            // The current index is returned, so the next destination is the node the ship is
            // already at.
            return m_currentRouteNode;
        }

        int destinationIndex = m_currentRouteNode;
        if (reverse)
        {
            destinationIndex--;
        }
        else
        {
            destinationIndex++;
        }
        destinationIndex = HandleWrapping(destinationIndex, ref reverse);

        // Make sure the destination doesn't point to a pending node when there are other nodes in between.
        while (CurrentRoute.Nodes[destinationIndex].IsPending || destinationIndex == m_currentRouteNode)
        {
            if (reverse)
            {
                destinationIndex--;
            }
            else
            {
                destinationIndex++;
            }
            destinationIndex = HandleWrapping(destinationIndex, ref reverse);
        }

        return destinationIndex;
    }

    private int HandleWrapping(int index, ref bool reverse)
    {
        if (index >= CurrentRoute.Nodes.Count)
        {
            switch (CurrentRoute.LoopType)
            {
                case LoopBehavior.Backtrack:
                    // Count - 2 skips the last node, which was just visited.
                    index = CurrentRoute.Nodes.Count - 2;
                    reverse = true;
                    break;
                case LoopBehavior.Loop:
                    index = 0;
                    break;
                default:
                    // Any loop type other than Backtrack or Loop throws here.
                    throw new NotImplementedException($"LoopType '{CurrentRoute.LoopType}'");
            }
        }
        else if (index < 0)
        {
            switch (CurrentRoute.LoopType)
            {
                case LoopBehavior.Backtrack:
                    index = 1;
                    reverse = false;
                    break;
                case LoopBehavior.Loop:
                    index = CurrentRoute.Nodes.Count - 1;
                    break;
                default:
                    throw new NotImplementedException($"LoopType '{CurrentRoute.LoopType}'");
            }
        }

        return index;
    }

    private void SetNextDestination()
    {
        // Passed by ref so that a direction flip from Backtrack wrapping persists.
        m_currentRouteNode = GetNextDestinationIndex(ref m_currentRouteReverse);
        SetDestination(m_currentRouteNode < CurrentRoute.Nodes.Count ? CurrentRoute[m_currentRouteNode] : null);
    }

    public void SetDestination(TradeRouteNode node)
    {
        // Clearing resets the dot history, so no crossing can be detected until two new samples
        // exist.
        m_orbitDestination.Clear();
        m_destination.Clear();
        m_destination.Node = node;

        // Calculate before updating referenced information.
        m_destination.CalculateTangents(transform, GlobalManager.Instance.GlobalData.OrbitHeight);

        m_currentState = State.Travel;
    }

    /// <summary>
    /// Only the properties the changed technology affects are refreshed.
    /// </summary>
    private void OnOwnerTechnologyChanged(Company sender, TechnologyChangedEventData args)
    {
        // Null technology acts as a wildcard.
        if (args.Technology == null || args.Technology.ShipCargoCapBonus != 0.0f)
        {
            CheckCapacityChanged();
        }
        if (args.Technology == null || args.Technology.ShipMoveSpeedBonus != 0.0f)
        {
            NotifyMoveSpeedChanged();
        }
    }

    private void CheckCapacityChanged()
    {
        // Check cargo change.
        if (m_inventory.ItemCapacity != Capacity)
        {
            m_inventory.ItemCapacity = Capacity;

            if (OnCapacityChanged != null)
            {
                OnCapacityChanged(this, Capacity);
            }
        }
    }

    private void NotifyMoveSpeedChanged()
    {
        // This fires whenever it is called, even if the speed is unchanged.
        if (OnMoveSpeedChanged != null)
        {
            OnMoveSpeedChanged(this, Speed);
        }
    }

    public override string GetDisplayName()
    {
        return DisplayName;
    }
}
