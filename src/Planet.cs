/*
 * Runs a planet's economy: it holds demanded resources, owns Factory children that produce goods,
 * and levels up by gaining a new factory and a new demand. When a demanded item lands in its
 * Inventory, the planet consumes the whole stack, pays the player company, grants tech and stamps
 * the game time, so the demand counts as satisfied for a configured delay. Instances lists live
 * planets, Start spawns the Orbit and names the planet, and Save/Load persist name, demands,
 * level, biome and satisfaction times in a fixed order.
 */
using System;
using System.ComponentModel;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class Planet : Selectable, ISaveLoadable
{
    [Tooltip("The name of the planet.")]
    public string DisplayName;

    [Tooltip("List of resources this planet demands.")]
    public List<ResourceData> Demands;

    [Tooltip("An effect to spawn when a demanded item is consumed.")]
    public GameObject OnDemandConsumedEffect;

    [Tooltip("An effect to spawn when the planet levels up.")]
    public GameObject OnLevelUpEffect;

    /// <summary>
    /// Planets start at level 1; Upgrade raises it one step at a time.
    /// </summary>
    private int m_level = 1;
    public int Level
    {
        get { return m_level; }
        private set { m_level = value; }
    }

    public event Action<Planet, ListChangedEventArgs> OnDemandsChanged;
    public event Action<Planet, FactoriesChangedEventArgs> OnFactoriesChanged;
    public event Action<Planet, DemandSatisfiedEventArgs> OnDemandSatisified;

    [SerializeField]
    private BiomeData m_biome;
    /// <summary>
    /// A public delegate field rather than an event, so outside code can also assign or invoke it
    /// directly.
    /// </summary>
    public Action<Planet> OnRouteNodesChanged;

    private CircleCollider2D m_circleCollider;
    /// <summary>
    /// Game time of the last delivery per demanded resource; a missing entry means never satisfied.
    /// </summary>
    private Dictionary<ResourceData, float> m_demandSatisfiedTimestamps = new Dictionary<ResourceData, float>();
    /// <summary>
    /// Reused by NodeNavigate so each call does not allocate a list.
    /// </summary>
    private List<TradeRouteNode> m_tradeRouteNodeBuffer = new List<TradeRouteNode>();

    /// <summary>
    /// Added to in Awake and removed from in OnDestroy, so it holds each awoken planet not yet
    /// destroyed.
    /// </summary>
    public static List<Planet> Instances = new List<Planet>();

    #region Level Up
    public bool IsLevelCapped
    {
        // With no player company the planet counts as capped, so CanLevelUp is false.
        get { return InGameManager.Instance.PlayerCompany == null
              || m_level >= InGameManager.Instance.PlayerCompany.PlanetLevelCap; }
    }

    public bool IsAllTimeLevelCapped
    {
        // A fixed ceiling of level 5, apart from the company cap.
        get { return m_level >= 5; }
    }

    public int LevelUpCost
    {
        // Reads the cost for the next level: at Level 2 it reads PlanetUpgradeCost[3]; past the
        // array's end it is 0.
        get { return Level + 1 < GlobalManager.Instance.GlobalData.PlanetUpgradeCost.Length
              ? GlobalManager.Instance.GlobalData.PlanetUpgradeCost[Level + 1]
              : 0; }
    }

    public event Action<Planet, int> OnLevelChanged;
    #endregion

    #region Demand Satisfy
    public BiomeData Biome
    {
        get { return m_biome; }
        set
        {
            // OnBiomeChanged fires only when the value differs, so reassigning the same biome is
            // silent.
            if (m_biome != value)
            {
                m_biome = value;
                if (OnBiomeChanged != null)
                    OnBiomeChanged(this, m_biome);
            }
        }
    }

    public event Action<Planet, BiomeData> OnBiomeChanged;

    public bool AllDemandsSatisfied
    {
        get 
        {
            // A planet with no demands counts as fully satisfied.
            foreach (ResourceData demand in Demands)
                if (!IsDemandSatisfied(demand)) return false;
            return true;
        }
    }
    #endregion

    public bool CanLevelUp
    {
        get { return !IsLevelCapped && AllDemandsSatisfied; }
    }

    public Inventory Inventory { get; private set; }

    public SolarSystem Parent { get; private set; }

    public float Radius
    {
        // Needs the CircleCollider2D fetched in Awake.
        get { return m_circleCollider.radius; }
    }
    #region Save/Load

    public void Save(SaveWriter writer)
    {
        // Load reads these fields back in exactly this order, so any change must be made to both.
        writer.Write(DisplayName);

        writer.Write(Demands.Count);
        foreach (ResourceData demand in Demands)
            writer.WriteScriptableObject(demand);

        writer.Write(Level);
        writer.WriteScriptableObject(Biome);

        writer.Write(m_demandSatisfiedTimestamps.Count);
        foreach (KeyValuePair<ResourceData, float> timestamp in m_demandSatisfiedTimestamps)
        {
            writer.WriteScriptableObject(timestamp.Key);
            writer.Write(timestamp.Value);
        }
    }

    public void Load(SaveReader reader)
    {
        DisplayName = reader.ReadString();

        int demandCount = reader.ReadInt32();
        Demands.Clear();
        for (int i = 0; i < demandCount; i++)
        {
            ResourceData resource = reader.ReadScriptableObject<ResourceData>();
            // Missing assets are skipped; AddDemand also drops duplicates and raises
            // OnDemandsChanged for each one added.
            if (resource)
                AddDemand(resource);
        }

        // Set through the private setter, so OnLevelChanged does not fire on load.
        Level = reader.ReadInt32();
        Biome = reader.ReadScriptableObject<BiomeData>();

        int timestampCount = reader.ReadInt32();
        m_demandSatisfiedTimestamps.Clear();
        for (int i = 0; i < timestampCount; i++)
        {
            ResourceData key = reader.ReadScriptableObject<ResourceData>();
            // The value is read even when the key is missing, keeping the stream aligned for the
            // next entry.
            float value = reader.ReadSingle();
            if (key)
                m_demandSatisfiedTimestamps.Add(key, value);
        }
    }

    public void PostLoad()
    {
        // Also renames planets whose saved name is exactly "Planet".
        if (string.IsNullOrEmpty(DisplayName) || DisplayName == "Planet")
            GenerateName();
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();

        // Requires an Inventory on the same object; its changes drive demand consumption in
        // OnInventoryChanged.
        Inventory = GetComponent<Inventory>();
        Inventory.OnInventoryChanged += OnInventoryChanged;

        m_circleCollider = GetComponent<CircleCollider2D>();

        Instances.Add(this);
    }

    protected override void Start()
    {
        base.Start();

        // Parent must be found before the orbit is spawned under it.
        Parent = GetComponentInParent<SolarSystem>();

        // We could do this via scene construction but it's much less error prone to
        // just spawn these here.
        Orbit spawnedOrbit = Instantiate(
            GlobalManager.Instance.GlobalData.OrbitPrefab, Parent.transform);
        Orbit componentOrbit = spawnedOrbit.GetComponent<Orbit>();
        // Orbit reads this planet's local position to size and turn its circle.
        componentOrbit.Planet = this;

        // Marks this planet's demands and products as discovered in the game manager.
        foreach (ResourceData demand in Demands)
            InGameManager.Instance.DiscoverResource(demand);
        foreach (Produceable product in ProducedProduceables)
            InGameManager.Instance.DiscoverResource(product);

        if(string.IsNullOrEmpty(DisplayName))
            GenerateName();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Instances.Remove(this);
    }

    public void GenerateName()
    {
        SolarSystem solarSystem = GetComponentInParent<SolarSystem>();

        // Count the amount of planets before this one, so it can be given the correct index.
        int index = 0;
        // Counts planet children of the solar system that come before this one, skipping
        // non-planet children; the third planet gets index 2.
        foreach (Transform otherPlanetTransform in solarSystem.transform)
        {
            Planet otherPlanet = otherPlanetTransform.GetComponent<Planet>();
            if (otherPlanet == this) break;
            else if (otherPlanet) index++;
        }

        // Index 0 gives 'a', 1 gives 'b' and so on, appended to the solar system's name after a
        // space.
        DisplayName = solarSystem.DisplayName + " " + ((char)('a' + index)).ToString();
    }

    #region Produceables and Ingredients
    public IEnumerable<Produceable> ProducedProduceables
    {
        get
        {
            // Each enumeration re-queries all Factory components under this planet, nested ones
            // included.
            foreach (Factory factory in GetComponentsInChildren<Factory>())
                yield return factory.Produces;
        }
    }

    public IEnumerable<ResourceData> ProducedResources
    {
        get
        {
            foreach (Factory factory in GetComponentsInChildren<Factory>())
            {
                // A raw-resource factory yields its resource; a recipe factory yields every
                // product of its recipe.
                ResourceData resource = factory.Produces as ResourceData;
                if (resource != null)
                    yield return resource;
                else
                {
                    RecipeData recipe = factory.Produces as RecipeData;
                    if (recipe != null)
                        foreach (ResourceData product in recipe.Products)
                            yield return product;
                }
            }
        }
    }

    public IEnumerable<ResourceData> ConsumedIngredients
    {
        get
        {
            foreach (Factory factory in GetComponentsInChildren<Factory>())
            {
                // Only recipe factories consume ingredients; raw-resource factories add nothing
                // here.
                RecipeData recipe = factory.Produces as RecipeData;
                if (recipe != null)
                    foreach (ResourceData ingredient in recipe.Ingredients)
                        yield return ingredient;
            }
        }
    }
    #endregion

    public bool GetProduces(Produceable produceable)
    {
        foreach (Factory factory in GetComponentsInChildren<Factory>())
            if (factory.Produces == produceable) return true;
        return false;
    }

    public bool IsDemandSatisfied(ResourceData resource)
    {
        // Example: delivered at game time 100 with an allowed delay of 30, it is satisfied at 120
        // but not at 131.
        return GetTimeSinceDemandSatisfied(resource) < GlobalManager.Instance.GlobalData.SatisfactionAllowedDelay;
    }

    public float GetTimeSinceDemandSatisfied(ResourceData resource)
    {
        float timestamp = GetDemandSatisfiedTimestamp(resource);
        // A resource never delivered returns float.MaxValue, so it fails the delay check in
        // IsDemandSatisfied.
        if (timestamp < 0.0f) return float.MaxValue;
        return InGameManager.Instance.GameTimeElapsed - timestamp;
    }

    public float GetDemandSatisfiedTimestamp(ResourceData resource)
    {
        float ret;
        if (m_demandSatisfiedTimestamps.TryGetValue(resource, out ret))
            return ret;
        // -1 marks no recorded delivery; GetTimeSinceDemandSatisfied tests for a negative value.
        return -1.0f;
    }

    #region Callbacks
    private void OnInventoryChanged(Inventory sender, InventoryChangedEventArgs args)
    {
        if (args.Event == InventoryChangeEvent.ItemAdded)
        {
            if (Demands.Contains(args.Item))
            {
                // The whole stack of the demanded item is removed at once, and the count removed
                // drives the reward.
                int itemsConsumed = Inventory.RemoveAll(args.Item);

                // Nothing removed means nothing to reward, so the timestamp is left untouched.
                if (itemsConsumed <= 0) return; 

                m_demandSatisfiedTimestamps[args.Item] = InGameManager.Instance.GameTimeElapsed;

                int moneyEarned = itemsConsumed * args.Item.Value;
                // Example: 3 items worth 10 each with a 1.5 multiplier earn 30, rounded to 45.
                moneyEarned = Mathf.RoundToInt(moneyEarned * InGameManager.Instance.PlayerCompany.GoodSalePriceMultiplier);

                InGameManager.Instance.PlayerCompany.AddMoney(moneyEarned, true);
                InGameManager.Instance.PlayerCompany.NotifyItemDelivered(args.Item, itemsConsumed);
                // A negative TechValueLevel means the item grants no tech.
                if (args.Item.TechValueLevel >= 0)
                    InGameManager.Instance.PlayerCompany.AddTechResource(args.Item.TechValueLevel, itemsConsumed);

                if (OnDemandSatisified != null)
                    OnDemandSatisified(this, new DemandSatisfiedEventArgs(args.Item, itemsConsumed, moneyEarned));

                if (OnDemandConsumedEffect)
                    Instantiate(OnDemandConsumedEffect, transform);
            }
        }
    }
    #endregion

    /// <summary>
    /// Checks neither CanLevelUp nor LevelUpCost, adds at most one factory and one demand, and
    /// always returns true.
    /// </summary>
    public bool Upgrade()
    {
        // Raised first, so both level filters below match against the new level.
        m_level++;

        // Gather all recipes usable at new level.
        List<Produceable> levelProduceables = new List<Produceable>();
        foreach (RecipeData recipeData in GlobalManager.Instance.GlobalData.AllRecipes)
        {
            // A recipe qualifies only if this planet does not already make it and none of its
            // ingredients or products is one of the planet's demands.
            if (recipeData.Level == m_level
                && !GetProduces(recipeData)
                 && !Demands.Intersect(recipeData.Ingredients).Any()
                 && !Demands.Intersect(recipeData.Products).Any())
            {
                levelProduceables.Add(recipeData);
            }
        }

        // Gather all basic resources usable at new level.
        foreach (ResourceData resourceData in GlobalManager.Instance.GlobalData.AllResources)
        {
            // Raw resources qualify only if not already produced here and not demanded here.
            if (resourceData.Level == m_level
                && resourceData.IsRaw
                 && !ProducedResources.Contains(resourceData)
                 && !Demands.Contains(resourceData))
            {
                levelProduceables.Add(resourceData);
            }
        }

        // The pick is weighted by each produceable's production occurrence weight; with no
        // candidates only a warning is logged.
        if (levelProduceables.Count > 0)
            AddFactory(levelProduceables.ElementWeighted(Produceable.GetProductionOccurrenceWeightLambda));
        else
            Debug.LogWarning("Found no new production options for planet at level " + m_level + ".", this);

        // Gather all demands possible at new level.
        List<ResourceData> levelDemands = new List<ResourceData>();
        foreach (ResourceData resourceData in GlobalManager.Instance.GetAllowedDemands())
        {
            // Candidates exclude anything the planet's factories produce or use as ingredients,
            // checked after the new factory was added above.
            if (resourceData.Level == m_level
                && !ProducedResources.Contains(resourceData)
                && !ConsumedIngredients.Contains(resourceData))
            {
                levelDemands.Add(resourceData);
            }
        }

        if (levelDemands.Count > 0)
            AddDemand(levelDemands.ElementWeighted(ResourceData.GetDemandOccurrenceWeightLambda));
        else
            Debug.LogWarning("Found no new demand options for planet at level " + m_level + ".", this);

        if (OnLevelChanged != null)
            OnLevelChanged(this, m_level);

        if (OnLevelUpEffect)
            Instantiate(OnLevelUpEffect, transform);

        return true;
    }

    /// <summary> Adds a resource produceable to the planet. </summary>
    public Factory AddFactory(Produceable produceable)
    {
        // The game manager is told about the production and the resource is marked discovered
        // before the factory is spawned.
        InGameManager.Instance.NotifyProductionGenerated(produceable);
        InGameManager.Instance.DiscoverResource(produceable);

        Factory factory = SaveLoad.InstantiatePersistent<Factory>(
            GlobalManager.Instance.GlobalData.FactoryPrefab, transform);
        // Produces is set only after the factory is spawned under this planet.
        factory.Produces = produceable;

        return factory; // Return the spawned factory.
    }

    /// <summary> Adds a resource demand to the planet. </summary>
    public void AddDemand(ResourceData demand)
    {
        // Duplicates are ignored without notifying anything.
        if (!Demands.Contains(demand))
        {
            InGameManager.Instance.NotifyDemandGenerated(demand);
            InGameManager.Instance.DiscoverResource(demand);

            Demands.Add(demand);

            // The event reports the new item's index, the last one in Demands.
            if (OnDemandsChanged != null)
                OnDemandsChanged(this, new ListChangedEventArgs(ListChangedType.ItemAdded, Demands.Count - 1));
        }
    }

    #region IngredientHandling

    public void GetDemands(IList<ResourceData> buffer)
    {
        // Appends without clearing, so callers supply and reset the buffer.
        buffer.AddRange(Demands);
    }

    public void GetIngredients(IList<ResourceData> buffer)
    {
        // Each factory appends its own inputs to the same buffer.
        foreach (Factory factory in GetComponentsInChildren<Factory>())
        {
            factory.GetInputs(buffer);
        }
    }

    public void GetProducts(IList<ResourceData> buffer)
    {
        foreach (Factory factory in GetComponentsInChildren<Factory>())
        {
            factory.GetOutputs(buffer);
        }
    }
    #endregion
    #region Event Notifiers
    public void NotifyFactoryAdded(Factory factory)
    {
        if (OnFactoriesChanged != null)
            OnFactoriesChanged(this, new FactoriesChangedEventArgs(FactoryChangedType.Added, factory));
    }

    public void NotifyFactoryRemoved(Factory factory)
    {
        if (OnFactoriesChanged != null)
            OnFactoriesChanged(this, new FactoriesChangedEventArgs(FactoryChangedType.Removed, factory));
    }
    #endregion

    public TradeRouteNode NodeNavigate(TradeRouteNode currentNode, int delta)
    {
        m_tradeRouteNodeBuffer.Clear();
        TradeRouteNode.GetNodesForPlanet(this, m_tradeRouteNodeBuffer);

        // A node not belonging to this planet comes back unchanged.
        int index = m_tradeRouteNodeBuffer.IndexOf(currentNode);
        if (index < 0) return currentNode;

        // Steps delta places through this planet's nodes, with WrapInRange keeping the index
        // inside the buffer.
        return m_tradeRouteNodeBuffer[m_tradeRouteNodeBuffer.WrapInRange(index + delta)];
    }

    public override string GetDisplayName()
    {
        return DisplayName;
    }
}
