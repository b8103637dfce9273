/*
 * Holds the game-wide state of one playthrough and steers world generation. Production and demand
 * are tallied per resource through NotifyProductionGenerated and NotifyDemandGenerated, and
 * GetProduceWeight and GetDemandWeight turn those tallies into selection weights. The player
 * company's money and technology events are relayed through static events, so their listeners keep
 * receiving after the company changes. Update advances game time and autosaves on an interval.
 * After a load, PostLoad rebuilds the tallies, radii and bounds from the world.
 */
using System;
using System.Collections.Generic;
using UI;
using UnityEngine;

/// <summary>
/// Scene singleton of the Game scene: the player company, the game clock, autosaving, the visible
/// bounds and the weights that steer what planets produce and demand.
/// </summary>
public class InGameManager : SingletonBehavior<InGameManager>, ISaveLoadable
{
    [SerializeField]
    private Company m_playerCompany;
    [SerializeField]
    private Camera m_mainCamera;
    [SerializeField]
    private GameObjectPool m_cargoParticlePool;
    [Tooltip("Price of a new system by the number of systems that exist (the index SystemSpecs uses). The last entry repeats.")]
    [SerializeField]
    private int[] m_systemCosts = { 0 };

    private HashSet<Produceable> m_discovered = new HashSet<Produceable>();
    // Factories producing, factories consuming and planets demanding each resource.
    private Dictionary<ResourceData, int> m_producers = new Dictionary<ResourceData, int>();
    private Dictionary<ResourceData, int> m_consumers = new Dictionary<ResourceData, int>();
    private Dictionary<ResourceData, int> m_demanders = new Dictionary<ResourceData, int>();

    /// <summary>
    /// Static, so listeners can subscribe once without holding this instance or the current
    /// company.
    /// </summary>
    public static event Action<Company, TechnologyChangedEventData> OnPlayerCompanyTechChanged;
    public static event Action<Company, PeriodicInt> OnPlayerCompanyMoneyChanged;
    public event Action<Company> OnPlayerCompanyChanged;

    public Company PlayerCompany
    {
        get { return m_playerCompany; }
        set
        {
            if (m_playerCompany == value)
                return;
            // Unsubscribing from the old company before the swap and subscribing to the new one
            // after it keeps the relays attached to the current player company alone.
            SetRelays(false);
            m_playerCompany = value;
            SetRelays(true);
            if (OnPlayerCompanyChanged != null)
                OnPlayerCompanyChanged(m_playerCompany);
        }
    }

    public Guid PlaythroughId { get; set; }
    public float GameTimeElapsed { get; private set; }
    public float LastSaveTime { get; set; }
    public Camera MainCamera { get { return m_mainCamera; } }
    public GameObjectPool CargoParticlePool { get { return m_cargoParticlePool; } }
    public Rect VisibleBounds { get; private set; }

    public Vector3 MouseWorldPosition
    {
        get { return CameraUtility.ScreenToWorldPoint2D(m_mainCamera, Input.mousePosition); }
    }

    public int NextSystemCost
    {
        // Example: costs {0, 100, 250} with one system give 100; with five systems the index is
        // clamped to 2, giving 250. An empty array costs 0.
        get { return m_systemCosts.Length == 0 ? 0 : m_systemCosts[Mathf.Min(SolarSystem.Instances.Count, m_systemCosts.Length - 1)]; }
    }

    public void Save(SaveWriter writer)
    {
        // Load reads the same two values in this order, so the two methods must change together.
        writer.WriteReference(PlayerCompany);
        writer.Write(GameTimeElapsed);
    }

    public void Load(SaveReader reader)
    {
        PlayerCompany = reader.ReadReference<Company>();
        GameTimeElapsed = reader.ReadSingle();
    }

    /// <summary>
    /// Loaded planets and factories never went through AddDemand / AddFactory here, so the
    /// generation counts are taken from the world again.
    /// </summary>
    public void PostLoad()
    {
        // Cleared first so counts from before the load are not added on top of the recount.
        m_producers.Clear();
        m_consumers.Clear();
        m_demanders.Clear();
        foreach (Planet planet in Planet.Instances)
        {
            foreach (ResourceData demand in planet.Demands)
                NotifyDemandGenerated(demand);
            foreach (Produceable product in planet.ProducedProduceables)
                NotifyProductionGenerated(product);
        }
        foreach (SolarSystem system in SolarSystem.Instances)
            system.RecalculateRadius();
        RecalculateVisibleBounds();
        // Counting the autosave interval from the end of the load keeps an autosave from firing
        // right away.
        LastSaveTime = GlobalManager.NotUpscaledTime;
        // The scene's company was loaded in place: selecting it anew has the HUD read its loaded values.
        Company loaded = PlayerCompany;
        // The setter returns early on an unchanged value, so the company is cleared first to make
        // the setter raise OnPlayerCompanyChanged.
        PlayerCompany = null;
        PlayerCompany = loaded;
    }

    protected override void Awake()
    {
        base.Awake();
        // The serialized company is assigned without going through the setter, so its relays are
        // hooked up here.
        SetRelays(true);
    }

    protected override void Start()
    {
        base.Start();
        LastSaveTime = GlobalManager.NotUpscaledTime;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        SetRelays(false);
    }

    protected override void Update()
    {
        base.Update();
        // Game time grows with scaled frame time, while autosave timing uses
        // GlobalManager.NotUpscaledTime.
        GameTimeElapsed += Time.deltaTime;

        // Not while a game is being set up or a route is being placed (its pending node would be
        // saved).
        if (!GlobalManager.IsLoading && Selectable.CurrentMode == SelectionMode.Default
            && GlobalManager.NotUpscaledTime - LastSaveTime >= SaveLoad.AutoSaveInterval)
        {
            // Updated before saving so the next autosave waits a full interval.
            LastSaveTime = GlobalManager.NotUpscaledTime;
            // The "N" format gives the id as 32 hex digits without hyphens, so each playthrough
            // keeps its own autosave file name.
            SaveLoad.Save(PlaythroughId.ToString("N") + " Autosave.sav", SaveType.Autosave);
        }
    }

    public void NewGame()
    {
        PlaythroughId = Guid.NewGuid();
        GameTimeElapsed = 0f;
        LastSaveTime = GlobalManager.NotUpscaledTime;
        // Adds the difference needed to reach NewGameMoney exactly: with 300 money and a
        // NewGameMoney of 1000, 700 is added.
        PlayerCompany.AddMoney(GlobalManager.Instance.GlobalData.NewGameMoney - PlayerCompany.Money, false);
        SolarSystem.GenerateNew(GlobalManager.Instance.GlobalData.SystemSpecs[0]);
    }

    /// <summary>
    /// Asks whether to go on and lose what was not saved; the answer goes to callback.
    /// </summary>
    public void PromptSave(Action<bool> callback, string title, string confirmLabel)
    {
        ConfirmBoxWindow.Instance.OnBoxClosed += callback;
        ConfirmBoxWindow.Instance.Show(title + "?\n\nProgress since the last save will be lost.", confirmLabel, "Cancel");
    }

    public void RecalculateVisibleBounds()
    {
        Rect bounds = new Rect();
        // The first system's rect replaces the default zero rect, so the origin is not forced into
        // the union; with no systems the bounds stay a zero rect at the origin.
        bool first = true;
        foreach (SolarSystem system in SolarSystem.Instances)
        {
            Rect r = system.CalculateBounds();
            // Example: rects spanning x 0 to 10 and x -5 to 4 merge to x -5 to 10.
            bounds = first ? r : Rect.MinMaxRect(Mathf.Min(r.xMin, bounds.xMin), Mathf.Min(r.yMin, bounds.yMin),
                Mathf.Max(r.xMax, bounds.xMax), Mathf.Max(r.yMax, bounds.yMax));
            first = false;
        }
        VisibleBounds = bounds;
    }

    public void DiscoverResource(Produceable item)
    {
        m_discovered.Add(item);
    }

    public bool IsDiscovered(Produceable item)
    {
        return m_discovered.Contains(item);
    }

    public void NotifyProductionGenerated(Produceable item)
    {
        RecipeData recipe = item as RecipeData;
        // A recipe counts each product as produced and each ingredient as consumed; any other item
        // is counted as a produced resource, and one that is not a ResourceData casts to null and
        // is ignored by Count.
        if (recipe == null)
        {
            Count(m_producers, item as ResourceData);
            return;
        }
        foreach (ResourceData product in recipe.Products)
            Count(m_producers, product);
        foreach (ResourceData ingredient in recipe.Ingredients)
            Count(m_consumers, ingredient);
    }

    public void NotifyDemandGenerated(ResourceData item)
    {
        Count(m_demanders, item);
    }

    /// <summary>
    /// Base weight 1, plus 1 per producer missing below SoftMinProduction; nothing is added once
    /// SoftMaxProduction producers exist. A recipe weighs the average of its outputs.
    /// </summary>
    public float GetProduceWeight(Produceable item)
    {
        RecipeData recipe = item as RecipeData;
        if (recipe != null)
            return recipe.GetProductionOccurrenceWeight();

        ResourceData resource = (ResourceData)item;
        int producers = GetCount(m_producers, resource);
        // A SoftMaxProduction of zero or less sets no cap. Example: SoftMinProduction 3 with 1
        // producer gives 3; SoftMaxProduction 4 with 5 producers gives 1.
        if (resource.SoftMaxProduction > 0 && producers >= resource.SoftMaxProduction)
            return 1f;
        return 1f + Mathf.Max(0, resource.SoftMinProduction - producers);
    }

    /// <summary>
    /// Base weight 1, plus ProductionLackingDemandWeight per producing factory while nothing demands
    /// the item, and ConsumerLackingProductionWeight per consuming factory beyond the producers;
    /// nothing is added once SoftMaxDemand demanders exist.
    /// </summary>
    public float GetDemandWeight(ResourceData item)
    {
        int demanders = GetCount(m_demanders, item);
        if (item.SoftMaxDemand > 0 && demanders >= item.SoftMaxDemand)
            return 1f;
        GlobalData data = GlobalManager.Instance.GlobalData;
        int producers = GetCount(m_producers, item);
        // Example: with no demanders, 2 producers, 5 consumers, ProductionLackingDemandWeight 0.5
        // and ConsumerLackingProductionWeight 1, the weight is 1 + 1 + 3 = 5.
        return 1f + (demanders == 0 ? producers * data.ProductionLackingDemandWeight : 0)
            + Mathf.Max(0, GetCount(m_consumers, item) - producers) * data.ConsumerLackingProductionWeight;
    }

    public IEnumerable<Produceable> GetAllProduction()
    {
        return GlobalManager.Instance.GetAllProduction();
    }

    public IEnumerable<Produceable> GetAllowedProduction()
    {
        return GlobalManager.Instance.GetAllProduction();
    }

    public IEnumerable<ResourceData> GetAllowedDemands()
    {
        return GlobalManager.Instance.GetAllowedDemands();
    }

    private static void Count(Dictionary<ResourceData, int> counts, ResourceData item)
    {
        // Null items are skipped; a new item starts at 1 because GetCount returns 0 for a missing
        // key.
        if (item != null)
            counts[item] = GetCount(counts, item) + 1;
    }

    private static int GetCount(Dictionary<ResourceData, int> counts, ResourceData item)
    {
        int count;
        counts.TryGetValue(item, out count);
        return count;
    }

    private void SetRelays(bool subscribe)
    {
        // Unity's bool test is false for a null or destroyed company, which then has nothing to
        // hook.
        if (!m_playerCompany)
            return;
        if (subscribe)
        {
            m_playerCompany.OnMoneyChanged += RelayMoneyChanged;
            m_playerCompany.OnTechnologyChanged += RelayTechChanged;
        }
        else
        {
            m_playerCompany.OnMoneyChanged -= RelayMoneyChanged;
            m_playerCompany.OnTechnologyChanged -= RelayTechChanged;
        }
    }

    private void RelayMoneyChanged(Company sender, PeriodicInt money)
    {
        if (OnPlayerCompanyMoneyChanged != null)
            OnPlayerCompanyMoneyChanged(sender, money);
    }

    private void RelayTechChanged(Company sender, TechnologyChangedEventData args)
    {
        if (OnPlayerCompanyTechChanged != null)
            OnPlayerCompanyTechChanged(sender, args);
    }
}
