using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;
using UI.Field;

/// <summary>
/// A company's route: its stops are child TradeRouteNodes in route order, with a link display
/// between neighbours. Ships on the route register themselves.
/// </summary>
public class TradeRoute : Selectable, ISaveLoadable, IEnumerable<TradeRouteNode>, IOwned
{
    [Tooltip("Prefab of a stop (with Persistence).")]
    [SerializeField]
    private TradeRouteNode m_nodePrefab;
    [Tooltip("Prefab of the line between two stops.")]
    [SerializeField]
    private TradeRouteLinkDisplay m_linkPrefab;

    private List<TradeRouteNode> m_nodes = new List<TradeRouteNode>();
    // Spare links stay inactive in the list for reuse.
    private List<TradeRouteLinkDisplay> m_links = new List<TradeRouteLinkDisplay>();
    private List<Spaceship> m_spaceships = new List<Spaceship>();
    private LoopBehavior m_loopType = LoopBehavior.Backtrack;
    private Company m_owner;
    private static readonly Predicate<Spaceship> s_isDestroyed = ship => !ship;

    public event Action<TradeRoute> OnShipsChanged;
    public event Action<TradeRoute, ListChangedEventArgs> OnNodesChanged;
    public event Action<TradeRouteNode, GoodsPolicyChangedArgs> OnNodePolicyChanged;

    public IList<TradeRouteNode> Nodes { get { return m_nodes; } }
    public TradeRouteNode this[int index] { get { return m_nodes[index]; } }
    public ICollection<Spaceship> Spaceships { get { return m_spaceships; } }
    public PeriodicInt MaxNodes { get { return Owner.MaxTradeRouteNodes; } }

    public Company Owner
    {
        get { return m_owner; }
        set
        {
            if (m_owner)
                m_owner.UnregisterObject(this);
            m_owner = value;
            if (m_owner)
                m_owner.RegisterObject(this);
        }
    }

    /// <summary>
    /// A route goes back and forth until its two ends are joined into a loop.
    /// </summary>
    public LoopBehavior LoopType
    {
        get { return m_loopType; }
        set
        {
            m_loopType = value;
            RebuildLinks();
        }
    }

    public static TradeRoute Create(Company owner)
    {
        TradeRoute route = SaveLoad.InstantiatePersistent(GlobalManager.Instance.GlobalData.TradeRoutePrefab);
        route.Owner = owner;
        return route;
    }

    public void Save(SaveWriter writer)
    {
        writer.WriteReference(Owner);
        writer.Write((byte)m_loopType);
        writer.Write(m_nodes.Count);
        foreach (TradeRouteNode node in m_nodes)
            writer.WriteReference(node);
    }

    /// <summary>
    /// The node list is filled here and not in PostLoad, because ships resolve their destinations
    /// by index in their own PostLoad.
    /// </summary>
    public void Load(SaveReader reader)
    {
        Owner = reader.ReadReference<Company>();
        m_loopType = (LoopBehavior)reader.ReadByte();
        m_nodes.Clear();
        int count = reader.ReadInt32();
        for (int i = 0; i < count; i++)
        {
            TradeRouteNode node = reader.ReadReference<TradeRouteNode>();
            if (node)
                m_nodes.Add(node);
        }
    }

    public void PostLoad()
    {
        foreach (TradeRouteNode node in m_nodes)
            node.OnPolicyChanged += RelayPolicyChanged;
        RebuildLinks();
        NotifyNodesChanged(ListChangedType.Reset, -1);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Owner = null;
    }

    protected override void Update()
    {
        base.Update();
        // Ships do not unregister when destroyed, so they are dropped here.
        if (m_spaceships.RemoveAll(s_isDestroyed) > 0 && OnShipsChanged != null)
            OnShipsChanged(this);
    }

    public IEnumerator<TradeRouteNode> GetEnumerator()
    {
        return m_nodes.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public int IndexOf(TradeRouteNode node)
    {
        return m_nodes.IndexOf(node);
    }

    /// <summary>
    /// Index of the first stop on planet, or -1; a null planet finds a pending stop.
    /// </summary>
    public int IndexOf(Planet planet)
    {
        for (int i = 0; i < m_nodes.Count; i++)
        {
            if (m_nodes[i].Planet == planet)
                return i;
        }
        return -1;
    }

    public TradeRouteNode AddNodeToEnd(Planet planet)
    {
        TradeRouteNode node = InsertNode(m_nodes.Count);
        node.Planet = planet;
        return node;
    }

    /// <summary>
    /// Adds a pending stop that follows the mouse until it is committed; null when the route
    /// already has MaxNodes stops.
    /// </summary>
    public TradeRouteNode AddTentativeNodeToEnd()
    {
        return m_nodes.Count >= MaxNodes ? null : InsertNode(m_nodes.Count);
    }

    public TradeRouteNode AddTentativeNodeToStart()
    {
        return m_nodes.Count >= MaxNodes ? null : InsertNode(0);
    }

    public void RemoveNode(TradeRouteNode node)
    {
        int index = m_nodes.IndexOf(node);
        if (index < 0)
            return;
        m_nodes.RemoveAt(index);
        node.OnPolicyChanged -= RelayPolicyChanged;
        // The removed node may still be used this frame (TradeRouteNode.Commit), so it must not
        // hold links that are reused.
        node.PreviousLink = node.NextLink = null;
        node.gameObject.SetActive(false);
        Destroy(node.gameObject);
        RebuildLinks();
        NotifyNodesChanged(ListChangedType.ItemDeleted, index);
    }

    /// <summary>
    /// Neighbour by index; null past either end.
    /// </summary>
    public TradeRouteNode NavigateRaw(TradeRouteNode from, int delta)
    {
        int index = m_nodes.IndexOf(from) + delta;
        return index >= 0 && index < m_nodes.Count ? m_nodes[index] : null;
    }

    /// <summary>
    /// Neighbour by index, wrapping at both ends.
    /// </summary>
    public TradeRouteNode Navigate(TradeRouteNode from, int delta)
    {
        return m_nodes[m_nodes.WrapInRange(m_nodes.IndexOf(from) + delta)];
    }

    public void RegisterSpaceship(Spaceship ship)
    {
        if (!m_spaceships.Contains(ship))
        {
            m_spaceships.Add(ship);
            if (OnShipsChanged != null)
                OnShipsChanged(this);
        }
    }

    public void UnregisterSpaceship(Spaceship ship)
    {
        if (m_spaceships.Remove(ship) && OnShipsChanged != null)
            OnShipsChanged(this);
    }

    public override bool Delete()
    {
        Destroy(gameObject);
        return true;
    }

    public override string GetDisplayName()
    {
        List<string> names = new List<string>();
        foreach (TradeRouteNode node in m_nodes)
        {
            if (node.Planet)
                names.Add(node.Planet.DisplayName);
        }
        return names.Count > 0 ? string.Join(" - ", names) : "Trade Route";
    }

    private TradeRouteNode InsertNode(int index)
    {
        TradeRouteNode node = SaveLoad.InstantiatePersistent(m_nodePrefab, transform);
        // The node prefab is kept inactive so that a loaded node only wakes once it has its parent.
        node.gameObject.SetActive(true);
        node.OnPolicyChanged += RelayPolicyChanged;
        m_nodes.Insert(index, node);
        RebuildLinks();
        NotifyNodesChanged(ListChangedType.ItemAdded, index);
        return node;
    }

    private void RebuildLinks()
    {
        foreach (TradeRouteNode node in m_nodes)
            node.PreviousLink = node.NextLink = null;
        int count = m_nodes.Count < 2 ? 0 : m_loopType == LoopBehavior.Loop && m_nodes.Count > 2 ? m_nodes.Count : m_nodes.Count - 1;
        for (int i = 0; i < Mathf.Max(count, m_links.Count); i++)
        {
            if (i == m_links.Count)
                m_links.Add(Instantiate(m_linkPrefab, transform));
            TradeRouteLinkDisplay link = m_links[i];
            link.ResetForPool();
            link.gameObject.SetActive(i < count);
            if (i < count)
            {
                TradeRouteNode a = m_nodes[i], b = m_nodes[(i + 1) % m_nodes.Count];
                link.Attach(a, b);
                // A leg to a pending stop does not block other routes yet; Commit turns it on.
                link.SetBlocking(!a.IsPending && !b.IsPending);
            }
        }
    }

    private void NotifyNodesChanged(ListChangedType type, int index)
    {
        if (OnNodesChanged != null)
            OnNodesChanged(this, new ListChangedEventArgs(type, index));
    }

    private void RelayPolicyChanged(TradeRouteNode node, GoodsPolicyChangedArgs args)
    {
        if (OnNodePolicyChanged != null)
            OnNodePolicyChanged(node, args);
    }
}
