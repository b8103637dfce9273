/*
 * Maps player hotkeys to game actions and exposes those actions as static methods. Awake builds
 * one binding per action and registers each binding's Fire callback with a private input context.
 * Start pushes that context onto the InputManager, and OnDestroy removes it. When a key fires, a
 * binding either runs its action directly or passes it the current Selectable.SelectedObject if
 * that object has the expected type. Trade route actions work through Selectable's global mode and
 * selection: creation enters CreateTradeRoute mode with a tentative node selected, and
 * CancelNodePlacement undoes that.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UI;
public class PlayerActions : SingletonBehavior<PlayerActions>
{
    /// <summary>
    /// The list is kept after Awake so GetFirstBinding can look up keys by action type.
    /// </summary>
    private List<IHotkeyBinding> m_bindings = new List<IHotkeyBinding>();

    // The input context that is applied when the player is acting.
    private InputContext m_inputContext;

    protected override void Awake()
    {
        base.Awake();
        m_inputContext = new InputContext("PlayerActions", false);

        // Generate bindings.
        m_bindings.Add(new HotkeyBinding<Planet>(PlayerActionType.CreateTradeRoute, CreateTradeRoute, KeyCode.R));
        m_bindings.Add(new HotkeyBinding<TradeRouteNode>(PlayerActionType.AddPlanetToRoute, AddPlanetToRoute, KeyCode.E));
        m_bindings.Add(new HotkeyBinding<TradeRouteNode>(PlayerActionType.DeleteStop, DeleteStop, KeyCode.None));
        m_bindings.Add(new HotkeyBinding<TradeRouteNode>(PlayerActionType.AddNewSystem, AddNewSystem, KeyCode.None));
        m_bindings.Add(new HotkeyBinding<TradeRouteNode>(PlayerActionType.SelectPreviousNode, SelectPreviousNode, KeyCode.J));
        m_bindings.Add(new HotkeyBinding<TradeRouteNode>(PlayerActionType.SelectNextNode, SelectNextNode, KeyCode.L));
        m_bindings.Add(new HotkeyBinding<TradeRouteNode>(PlayerActionType.SelectInnerNode, SelectInnerNode, KeyCode.I));
        m_bindings.Add(new HotkeyBinding<TradeRouteNode>(PlayerActionType.SelectOuterNode, SelectOuterNode, KeyCode.K));
        // TogglePauseMenu and AddNewSystem take no argument, so they resolve to the Action
        // constructor and fire whatever is selected.
        m_bindings.Add(new HotkeyBinding<TradeRouteNode>(PlayerActionType.TogglePauseMenu, TogglePauseMenu, KeyCode.Escape));

        // Add bindings to context.
        foreach (var binding in m_bindings)
        {
            m_inputContext.AddBinding(binding.Fire, binding.Bindings);
        }
    }

    protected override void Start()
    {
        base.Start();
        InputManager.Instance.PushContext(m_inputContext);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Guarded because the InputManager may already be gone when this object is destroyed.
        if (InputManager.Instance)
        {
            InputManager.Instance.RemoveContext(m_inputContext);
        }
    }

    /// <summary>
    /// Returns the first key of the first binding with a matching action type, e.g. KeyCode.R for
    /// CreateTradeRoute. Types with no binding here, and those bound to KeyCode.None, both yield
    /// KeyCode.None.
    /// </summary>
    public KeyCode GetFirstBinding(PlayerActionType actionType)
    {
        foreach (var binding in m_bindings)
        {
            if (binding.ActionType == actionType)
            {
                return binding.Bindings[0];
            }
        }
        return KeyCode.None;
    }

    /// <summary>
    /// Starts a route for the player's company with origin as its first stop. Entering
    /// CreateTradeRoute mode makes Selectable push its cancel context. A later click on a planet
    /// commits the tentative node in Selectable.OnPointerClick.
    /// </summary>
    public static void CreateTradeRoute(Planet origin)
    {
        var tradeRoute = TradeRoute.Create(InGameManager.Instance.PlayerCompany);
        tradeRoute.AddNodeToEnd(origin);

        Selectable.CurrentMode = SelectionMode.CreateTradeRoute;
        Selectable.SelectedObject = tradeRoute.AddTentativeNodeToEnd();
    }

    public static void TogglePlanetManagement()
    {
        UI.PlanetManagementTab.Instance.SetManagementVisible(!UI.PlanetManagementTab.Instance.IsVisible);
    }

    public static void UpgradePlanet(Planet planet)
    {
        // CanLevelUp is checked first so no money is taken for a planet that can't be upgraded.
        if (planet.CanLevelUp)
        {
            var company = InGameManager.Instance.PlayerCompany;
            if (company.Pay(planet.LevelUpCost))
            {
                planet.Upgrade();
            }
        }
    }

    /// <summary>
    /// Only the ends can be extended: on a three-node route, index 2 appends a tentative node,
    /// index 0 prepends one, and index 1 does nothing. A one-node route takes the end branch, since
    /// 0 equals Count - 1.
    /// </summary>
    public static void AddPlanetToRoute(TradeRouteNode origin)
    {
        var nodeIndex = origin.ParentRoute.Nodes.IndexOf(origin);
        if (nodeIndex == origin.ParentRoute.Nodes.Count - 1)
        {
            Selectable.CurrentMode = SelectionMode.CreateTradeRoute;
            Selectable.SelectedObject = origin.ParentRoute.AddTentativeNodeToEnd();
        }
        else if (nodeIndex == 0)
        {
            Selectable.CurrentMode = SelectionMode.CreateTradeRoute;
            Selectable.SelectedObject = origin.ParentRoute.AddTentativeNodeToStart();
        }
    }

    public static void PurchaseShip(TradeRouteNode at)
    {

    }

    public static void DeleteStop(TradeRouteNode node)
    {
        node.ParentRoute.RemoveNode(node);
    }

    public static void AddNewSystem()
    {
        var ingm = InGameManager.Instance;
        if (ingm.PlayerCompany.Pay(ingm.NextSystemCost))
        {
            SolarSystem.CreateNew();
        }
    }

    /// <summary>
    /// Steps -1 along the route, then selects the result and moves the camera to it;
    /// SelectAndCenter skips the camera if Navigate yields null.
    /// </summary>
    public static void SelectPreviousNode(TradeRouteNode node)
    {
        Selectable.SelectAndCenter(node.ParentRoute.Navigate(node, -1));
    }

    public static void SelectNextNode(TradeRouteNode node)
    {
        Selectable.SelectAndCenter(node.ParentRoute.Navigate(node, 1));
    }

    /// <summary>
    /// Unlike the previous and next actions, this selection change through the planet's
    /// NodeNavigate leaves the camera where it is.
    /// </summary>
    public static void SelectInnerNode(TradeRouteNode node)
    {
        Selectable.SelectedObject = node.Planet.NodeNavigate(node,-1);
    }

    public static void SelectOuterNode(TradeRouteNode node)
    {
        Selectable.SelectedObject = node.Planet.NodeNavigate(node, 1);
    }

    /// <summary>
    /// Acts only in CreateTradeRoute mode. If removing the tentative node leaves one node or none,
    /// the whole route object is destroyed. Right after CreateTradeRoute, for example, the count
    /// goes from 2 to 1. Leaving the mode pops the cancel context, and selection returns to the
    /// previous object.
    /// </summary>
    public static void CancelNodePlacement()
    {
        if (Selectable.CurrentMode == SelectionMode.CreateTradeRoute)
        {
            var at = (TradeRouteNode)Selectable.SelectedObject;
            if (at)
            {
                at.ParentRoute.RemoveNode(at);
                if (at.ParentRoute.Nodes.Count <= 1)
                {
                    Destroy(at.ParentRoute.gameObject);
                }
            }

            Selectable.CurrentMode = SelectionMode.Default;
            Selectable.SelectedObject = Selectable.PreviousSelectedObject;
        }
    }

    public static void TogglePauseMenu()
    {
        PauseMenu.Instance.Toggle();
    }

    /// <summary>
    /// Non-generic view so bindings for different selectable types can share one list.
    /// </summary>
    private interface IHotkeyBinding
    {
        PlayerActionType ActionType { get; }
        KeyCode[] Bindings { get; }
        void Fire();
    }

    private class HotkeyBinding<T> : IHotkeyBinding where T : Selectable
    {
        public PlayerActionType ActionType { get { return m_actionType; } }

        public KeyCode[] Bindings { get { return m_bindings; } }

        public HotkeyBinding(PlayerActionType actionType, Action action, params KeyCode[] bindings)
        {
            m_actionType = actionType;
            m_bindings = bindings;
            m_action = action;
            m_actionParam = null;
        }

        public HotkeyBinding(PlayerActionType actionType, Action<T> action, params KeyCode[] bindings)
        {
            m_actionType = actionType;
            m_bindings = bindings;
            m_action = null;
            m_actionParam = action;
        }

        /// <summary>
        /// The parameterless action wins if set. Otherwise the key press is silently ignored when
        /// the selection is not a live T.
        /// </summary>
        public void Fire()
        {
            if (m_action != null)
            {
                m_action();
            }
            else if (m_actionParam != null)
            {
                var param = Selectable.SelectedObject as T;
                if (param)
                {
                    m_actionParam(param);
                }
            }
        }

        private PlayerActionType m_actionType;
        private KeyCode[] m_bindings;
        private Action m_action;
        private Action<T> m_actionParam;
    }
}
