/*
 * Holds one company's economy and progress: money, delivery and production counters, tech
 * resources, researched technologies, reached systems, owned objects and a rolling income rate.
 * Technology changes flow through NotifyTechnologyChanged. That method rebuilds every tech bonus
 * from the full owned set, and also the fleet cap when the tech affects it, so the bonuses are
 * derived values and never saved. Save and Load write and read fields in one fixed order, and Load
 * gates the newer fields by save version. For the player company, several counters are also pushed
 * as stats through SteamUtilities. Income is collected into a buffer and sampled into a fixed-size
 * window on a timer in Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Company : PeriodicBehavior, IDisplayName, ISaveLoadable {
    [Tooltip("The name of the company.")]
    public string DisplayName = "Periodic Deliveries";

    [SerializeField]
    private PeriodicInt m_money = 0;

    private int m_grossIncome;

    private int m_itemsDelivered;
    /// <summary>
    /// Per-resource totals. Missing keys read as 0 through GetCount*.
    /// </summary>
    private Dictionary<ResourceData, int> m_itemsDeliveredByType = new Dictionary<ResourceData, int>();
    private Dictionary<ResourceData, int> m_itemsProducedByType = new Dictionary<ResourceData, int>();

    public const int TechResourceLevelCount = 4;
    /// <summary>
    /// One counter per research level, indexed 0 to TechResourceLevelCount - 1.
    /// </summary>
    private PeriodicInt[] m_techResources = new PeriodicInt[Company.TechResourceLevelCount];

    private PeriodicInt m_maxTradeRouteNodes = 2;
    private float m_shipCargoCapMultiplier = 1f;
    private float m_shipMoveSpeedMultiplier = 1f;
    private float m_shipLoadSpeedMultiplier = 1f;
    private float m_goodSalePriceMultiplier = 1f;
    private PeriodicInt m_planetLevelCap = 1;

    private List<IOwned> m_ownedObjects = new List<IOwned>();
    private HashSet<TechnologyData> m_ownedTech = new HashSet<TechnologyData>();
    private HashSet<SolarSystem> m_systemsReached = new HashSet<SolarSystem>();
    /// <summary>
    /// Null until first needed. FleetCapacity computes it lazily, and tech changes with a fleet
    /// modifier rebuild it.
    /// </summary>
    private PeriodicInt? m_fleetCap;

    private float m_incomeRate;
    /// <summary>
    /// Income gathered since the last sample. Update moves it into m_incomeSamples each sample
    /// period.
    /// </summary>
    private int m_incomeBuffer;
    private List<int> m_incomeSamples = new List<int>();
    private float m_incomeBufferTimer;

    public event Action<Company, PeriodicInt> OnMoneyChanged;
    public event Action<Company, TechResourceChangedEventData> OnTechResourceChanged;
    public event Action<Company, int> OnFleetSizeChanged;
    public event Action<Company, PeriodicInt> OnFleetCapChanged;
    public event Action<Company, TechnologyChangedEventData> OnTechnologyChanged;
    public event Action<Company, float> OnIncomeRateChanged;

    public PeriodicInt Money {
        get {
            return m_money;
        }
        // The setter fires OnMoneyChanged on every assignment, even when the value is unchanged.
        private set {
            m_money = value;
            if(OnMoneyChanged != null) {
                OnMoneyChanged(this, m_money);
            }
        }
    }

    public int GrossIncome {
        get {
            return m_grossIncome;
        }
        set {
            if(m_grossIncome != value) {
                m_grossIncome = value;
                if(IsPlayerCompany) {
                    SteamUtilities.SetStat("TOTAL_MONEY", m_grossIncome);
                }
            }
        }
    }

    public int ItemsDelivered {
        get {
            return m_itemsDelivered;
        }
        private set {
            if(m_itemsDelivered != value) {
                m_itemsDelivered = value;
                if(IsPlayerCompany) {
                    SteamUtilities.SetStat("TOTAL_DELIVERIES", m_itemsDelivered);
                }
            }
        }
    }

    public int FleetSize {
        get {
            return CountOwnedObjects<Spaceship>();
        }
    }

    public bool IsPlayerCompany {
        get {
            return InGameManager.Instance.PlayerCompany == this;
        }
    }

    /// <summary>
    /// The lazy computation means the cap can be read before any technology has been added.
    /// </summary>
    public PeriodicInt FleetCapacity {
        get {
            if(m_fleetCap == null) {
                RecalculateFleetCap();
            }
            return m_fleetCap.Value;
        }
    }
    public PeriodicInt MaxTradeRouteNodes {
        get {
            return m_maxTradeRouteNodes;
        }
    }

    public float ShipCargoCapMultiplier {
        get {
            return m_shipCargoCapMultiplier;
        }
    }
    public float ShipMoveSpeedMultiplier {
        get {
            return m_shipMoveSpeedMultiplier;
        }
    }
    public float ShipLoadSpeedMultiplier {
        get {
            return m_shipLoadSpeedMultiplier;
        }
    }
    public float GoodSalePriceMultiplier {
        get {
            return m_goodSalePriceMultiplier;
        }
    }
    public PeriodicInt PlanetLevelCap {
        get {
            return m_planetLevelCap;
        }
    }

    public float IncomeRate {
        get {
            return m_incomeRate;
        }
        private set {
            if(m_incomeRate != value) {
                m_incomeRate = value;
                if(OnIncomeRateChanged != null) {
                    OnIncomeRateChanged(this, m_incomeRate);
                }
            }
        }
    }

    public string GetDisplayName() {
        return DisplayName;
    }

    /// <summary>
    /// The write order here must match the read order in Load exactly. Tech bonuses and the fleet
    /// cap are not written because they are rebuilt from the owned technologies.
    /// </summary>
    public void Save(SaveWriter writer) {
        writer.Write(DisplayName);
        writer.Write(Money);
        writer.Write(GrossIncome);
        writer.Write(ItemsDelivered);

        writer.Write(m_itemsDeliveredByType.Count);
        foreach(var kv in m_itemsDeliveredByType) {
            writer.WriteScriptableObject(kv.Key);
            writer.Write(kv.Value);
        }
        writer.Write(m_itemsProducedByType.Count);
        foreach(var kv in m_itemsProducedByType) {
            writer.WriteScriptableObject(kv.Key);
            writer.Write(kv.Value);
        }

        writer.Write(m_techResources.Length);
        foreach(PeriodicInt resource in m_techResources) {
            writer.Write(resource);
        }

        writer.Write(m_ownedTech.Count);
        foreach(TechnologyData data in m_ownedTech) {
            writer.WriteScriptableObject(data);
        }
        writer.Write(m_systemsReached.Count);
        foreach(SolarSystem data in m_systemsReached) {
            writer.WriteReference(data);
        }

        writer.Write(m_incomeSamples.Count);
        foreach(int income in m_incomeSamples) {
            writer.Write(income);
        }
        writer.Write(m_incomeBuffer);
        writer.Write(m_incomeBufferTimer);

        writer.Write(TimeSkipCooldown);
    }

    public void Load(SaveReader reader) {
        DisplayName = reader.ReadString();
        // Goes through the Money setter, so OnMoneyChanged fires during loading.
        Money = reader.ReadPeriodicInt();
        GrossIncome = reader.ReadInt32();
        ItemsDelivered = reader.ReadInt32();
        int deliveredCount = reader.ReadInt32();
        for(int i = 0; i < deliveredCount; i++) {
            ResourceData resource = reader.ReadScriptableObject<ResourceData>();
            // The count is read even when the asset no longer resolves, which keeps the stream
            // aligned. Dictionary.Add throws if the key is already present.
            int delivered = reader.ReadInt32();
            if(resource != null) {
                m_itemsDeliveredByType.Add(resource, delivered);
            }
        }
        int producedCount = reader.ReadInt32();
        for(int i = 0; i < producedCount; i++) {
            ResourceData resource = reader.ReadScriptableObject<ResourceData>();
            int produced = reader.ReadInt32();
            if(resource != null) {
                m_itemsProducedByType.Add(resource, produced);
            }
        }

        int count = reader.ReadInt32();
        for(int i = 0; i < count; i++) {
            PeriodicInt resource = reader.ReadPeriodicInt();
            // Extra saved levels are read and dropped, and missing levels are zeroed below. A save
            // with 5 levels loads the first 4, and one with 3 leaves level 3 at 0.
            if(i < m_techResources.Length) {
                m_techResources[i] = resource;
            }
        }
        for(int i = count; i < m_techResources.Length; i++) {
            m_techResources[i] = 0;
        }

        int techCount = reader.ReadInt32();
        m_ownedTech.Clear();
        for(int i = 0; i < techCount; i++) {
            TechnologyData data = reader.ReadScriptableObject<TechnologyData>();
            if(data) {
                // AddTechnology rebuilds the bonuses and fires the technology events for each
                // loaded tech.
                AddTechnology(data);
            }
        }
        int systemCount = reader.ReadInt32();
        for(int i = 0; i < systemCount; i++) {
            m_systemsReached.Add(reader.ReadReference<SolarSystem>());
        }

        // The income window exists only in version 3 and later saves. Older saves keep the
        // defaults.
        if(reader.Metadata.Version >= 3) {
            m_incomeSamples.Clear();
            int incomeSampleCount = reader.ReadInt32();
            for(int i = 0; i < incomeSampleCount; i++) {
                m_incomeSamples.Add(reader.ReadInt32());
            }
            m_incomeBuffer = reader.ReadInt32();
            m_incomeBufferTimer = reader.ReadSingle();
            RecalculateIncomeRate();
        }

        if(reader.Metadata.Version >= 8) {
            TimeSkipCooldown = reader.ReadSingle();
        }
    }

    public void PostLoad() { }

    protected override void Update() {
        base.Update();

        m_incomeBufferTimer -= Time.deltaTime;
        if(m_incomeBufferTimer <= 0f) {
            // Adding the period, instead of resetting the timer, carries any overshoot into the
            // next period. Once the window is full, the oldest sample is dropped before the new
            // one is added.
            m_incomeBufferTimer += GlobalManager.Instance.GlobalData.IncomeRateSampleLength;
            if(m_incomeSamples.Count >= GlobalManager.Instance.GlobalData.IncomeWindowSize) {
                m_incomeSamples.RemoveAt(0);
            }
            m_incomeSamples.Add(m_incomeBuffer);
            m_incomeBuffer = 0;
            RecalculateIncomeRate();
        }

        // Counts down with GlobalManager.NotUpscaledDeltaTime and stops at 0.
        TimeSkipCooldown = Mathf.Max(0f, TimeSkipCooldown - GlobalManager.NotUpscaledDeltaTime);
    }

    private void RecalculateIncomeRate() {
        int total = 0;
        foreach(int i in m_incomeSamples) {
            total += i;
        }
        // Divides by the full window length even before the window fills, so the rate starts low.
        // With a window of 10 samples of 6 s each and samples summing to 600, the rate is 600 / 60
        // = 10 per second.
        IncomeRate = total / (GlobalManager.Instance.GlobalData.IncomeWindowSize * GlobalManager.Instance.GlobalData.IncomeRateSampleLength);
    }

    /// <summary>
    /// Money is deducted only when the full amount is available. Otherwise it returns false and
    /// leaves Money untouched.
    /// </summary>
    public bool Pay(int value) {
        if(Money >= value) {
            Money -= value;
            return true;
        } else {
            return false;
        }
    }

    public void AddMoney(PeriodicInt value, bool recordAsIncome) {
        // Only positive, finite amounts flagged as income count toward GrossIncome and the income
        // rate. Money changes in every case, including negative values.
        if(recordAsIncome && value > 0 && !value.IsInfinity) {
            GrossIncome += (int)value;
            m_incomeBuffer += (int)value;
        }
        Money += value;
    }

    public float TimeSkipCooldown {
        get; private set;
    }

    public void StartTimeSkipCooldown() {
        TimeSkipCooldown = GlobalManager.Instance.GlobalData.TimeSkipCooldown;
    }

    public void NotifyItemDelivered(ResourceData item, int quantity) {
        if(item == null) { throw new ArgumentNullException(nameof(item)); }

        int resultQuantity;
        if(m_itemsDeliveredByType.TryGetValue(item, out resultQuantity)) {
            m_itemsDeliveredByType[item] = resultQuantity + quantity;
        } else {
            m_itemsDeliveredByType[item] = quantity;
        }
        // The grand total is updated here. NotifyItemProduced keeps no grand total.
        ItemsDelivered += quantity;
    }

    public void NotifyItemProduced(ResourceData item, int quantity) {
        if(item == null) { throw new ArgumentNullException(nameof(item)); }

        int resultQuantity;
        if(m_itemsProducedByType.TryGetValue(item, out resultQuantity)) {
            m_itemsProducedByType[item] = resultQuantity + quantity;
        } else {
            m_itemsProducedByType[item] = quantity;
        }
    }

    public int GetCountDelivered(ResourceData item) {
        if(item == null) { throw new ArgumentNullException(nameof(item)); }

        int output;
        // TryGetValue leaves the output at 0 for resources never counted.
        m_itemsDeliveredByType.TryGetValue(item, out output);
        return output;
    }
    public int GetCountProduced(ResourceData item) {
        if(item == null) { throw new ArgumentNullException(nameof(item)); }

        int output;
        m_itemsProducedByType.TryGetValue(item, out output);
        return output;
    }

    public void RegisterObject(IOwned obj) {
        // Duplicate registrations are ignored. Only spaceships affect the fleet-size event.
        if(!m_ownedObjects.Contains(obj)) {
            m_ownedObjects.Add(obj);
            if(obj is Spaceship && OnFleetSizeChanged != null) {
                OnFleetSizeChanged(this, FleetSize);
            }
        }
    }

    public void UnregisterObject(IOwned obj) {
        if(m_ownedObjects.Remove(obj)) {
            if(obj is Spaceship && OnFleetSizeChanged != null) {
                OnFleetSizeChanged(this, FleetSize);
            }
        }
    }

    public void MarkSystemReached(SolarSystem system) {
        // HashSet.Add returns false for systems already reached, so the stat is set only on a new
        // system.
        if(m_systemsReached.Add(system) && IsPlayerCompany) {
            SteamUtilities.SetStat("SYSTEMS_REACHED", m_systemsReached.Count);
        }
    }

    public bool CanResearch(TechnologyData tech) {
        if(tech == null || HasTechnology(tech)) {
            return false;
        }

        // Costs are indexed by research level, so Costs[i] is compared with the level-i resource.
        for(int i = 0; i < tech.Costs.Length; i++) {
            if(GetTechResource(i) < tech.Costs[i]) {
                return false;
            }
        }

        foreach(TechnologyData prerequisite in tech.Prerequisites) {
            if(!HasTechnology(prerequisite)) {
                return false;
            }
        }

        return true;
    }

    public bool HasTechnology(TechnologyData tech) {
        return m_ownedTech.Contains(tech);
    }

    /// <summary>
    /// True if any owned technology lists prereq as a prerequisite, meaning removing prereq would
    /// leave a dependent tech in place.
    /// </summary>
    public bool HasTrailingTechnology(TechnologyData prereq) {
        foreach(TechnologyData tech in m_ownedTech) {
            if(ArrayUtility.Contains(tech.Prerequisites, prereq)) {
                return true;
            }
        }
        return false;
    }

    public void ResearchTechnology(TechnologyData tech) {
        // Does nothing if the tech is unaffordable, already owned or missing prerequisites. Costs
        // are deducted before the tech is added.
        if(CanResearch(tech)) {
            for(int i = 0; i < tech.Costs.Length; i++) {
                RemoveTechResource(i, tech.Costs[i]);
            }
            AddTechnology(tech);
        }
    }

    public void AddTechnology(TechnologyData tech) {
        if(tech == null) { throw new ArgumentNullException(nameof(tech)); }

        // Owning the same tech twice fires no events and changes no stats.
        if(m_ownedTech.Add(tech)) {
            if(IsPlayerCompany) {
                SteamUtilities.SetStat("TECH_RESEARCHED", m_ownedTech.Count);
            }
            NotifyTechnologyChanged(new TechnologyChangedEventData(tech, TechnologyChangeType.Added));
        }
    }

    public void RemoveTechnology(TechnologyData tech) {
        if(m_ownedTech.Remove(tech)) {
            NotifyTechnologyChanged(new TechnologyChangedEventData(tech, TechnologyChangeType.Removed));
        }
    }

    private void NotifyTechnologyChanged(TechnologyChangedEventData args) {
        // Bonuses are rebuilt for any change. The fleet cap is rebuilt only when this tech carries
        // a fleet modifier.
        RecalculateTechBonuses();

        if(args.Technology.FleetCapModifier != 0) {
            RecalculateFleetCap();
            if(OnFleetCapChanged != null) {
                OnFleetCapChanged(this, FleetCapacity);
            }
        }

        if(OnTechnologyChanged != null) {
            OnTechnologyChanged(this, args);
        }
    }

    private void RecalculateFleetCap() {
        // Base cap plus the sum of every owned tech's modifier.
        m_fleetCap = GlobalManager.Instance.GlobalData.BaseFleetCap;
        foreach(TechnologyData tech in m_ownedTech) {
            m_fleetCap += tech.FleetCapModifier;
        }
    }
    private void RecalculateTechBonuses() {
        // Resets to the base values, then adds each tech's bonus. Two techs with a
        // ShipMoveSpeedBonus of 0.5 each give a multiplier of 1 + 0.5 + 0.5 = 2. The planet level
        // cap takes the highest value and is not summed.
        m_maxTradeRouteNodes = 2;
        m_shipCargoCapMultiplier = 1f;
        m_shipMoveSpeedMultiplier = 1f;
        m_shipLoadSpeedMultiplier = 1f;
        m_goodSalePriceMultiplier = 1f;
        m_planetLevelCap = 1;
        foreach(TechnologyData tech in m_ownedTech) {
            m_maxTradeRouteNodes += tech.MaxRouteNodesModifier;
            m_shipCargoCapMultiplier += tech.ShipCargoCapBonus;
            m_shipMoveSpeedMultiplier += tech.ShipMoveSpeedBonus;
            m_shipLoadSpeedMultiplier += tech.ShipLoadSpeedBonus;
            m_goodSalePriceMultiplier += tech.GoodSalePriceBonus;
            m_planetLevelCap = PeriodicInt.Max(m_planetLevelCap, tech.PlanetLevelCap);
        }
    }

    public PeriodicInt GetTechResource(int level) {
        try {
            return m_techResources[level];
        } catch(IndexOutOfRangeException) {
            throw;
        }
    }

    public void AddTechResource(int level, PeriodicInt quantity) {
        try {
            m_techResources[level] += quantity;
            if(OnTechResourceChanged != null) {
                // Listeners receive the level's new total, not the delta.
                OnTechResourceChanged(this, new TechResourceChangedEventData(level, m_techResources[level]));
            }
        } catch(IndexOutOfRangeException) {
            throw;
        }
    }

    public void RemoveTechResource(int level, int quantity) {
        try {
            m_techResources[level] -= quantity;
            if(OnTechResourceChanged != null) {
                OnTechResourceChanged(this, new TechResourceChangedEventData(level, m_techResources[level]));
            }
        } catch(IndexOutOfRangeException) {
            throw;
        }
    }

    /// <summary>
    /// Counts owned objects by runtime type, walking the whole list on each call.
    /// </summary>
    public int CountOwnedObjects<T>() where T: IOwned {
        int count = 0;
        foreach(IOwned owned in m_ownedObjects) {
            if(owned is T) {
                count++;
            }
        }
        return count;
    }
}

/// <summary>
/// Payload for OnTechnologyChanged: which tech changed and whether it was added or removed.
/// </summary>
public struct TechnologyChangedEventData {
    public TechnologyData Technology;
    public TechnologyChangeType ChangeType;

    public TechnologyChangedEventData(TechnologyData data, TechnologyChangeType type) {
        Technology = data;
        ChangeType = type;
    }
}
/// <summary>
/// Payload for OnTechResourceChanged: the research level and its new total.
/// </summary>
public struct TechResourceChangedEventData {
    public int Level;
    public PeriodicInt NewValue;

    public TechResourceChangedEventData(int level, PeriodicInt newValue) {
        Level = level;
        NewValue = newValue;
    }
}
