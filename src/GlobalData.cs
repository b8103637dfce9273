/*
 * A single asset of tuning values and references read by gameplay. It covers orbit and route
 * geometry, satisfaction and income timing, calendar and time-skip settings, demand-generation
 * weights, planet and system layout, factory efficiency tiers, generation source lists, prefabs,
 * audio, and save/load objects. Two derived properties compute planet tile area and the total
 * efficiency weight each time they are read. EfficiencyLevelData describes one factory efficiency
 * tier with its color, speed multiplier and relative occurrence weight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EfficiencyLevelData
{
	public Color Color;

	public float SpeedMultiplier = 1.0f;

	[Tooltip("The relative ratio of tiles on each planet that should have this efficiency.")]
	public int OccurenceWeight = 1;
}

// Scriptable object with global gameplay data
public class GlobalData : ScriptableObject
{
	[Header("Space")]
	[Tooltip("Distance above the planet surface ships will orbit at.")]
	public float OrbitHeight = 0.5f;
	[Tooltip("Amount to increment node radius by for each pre-existing node.")]
	public float MultipleRouteRadiusIncrement = 0.1f;
	[Tooltip("Base number of ships one company can own.")]
	public PeriodicInt BaseFleetCap = 10;
	[Tooltip("Color to use for rate values when a factory is not producing.")]
	public Color FactoryNotProducingColor = Color.red;

	[Tooltip("The time a demand will remain satisfied for (seconds).")]
	public float SatisfactionAllowedDelay = 180.0f;

	[Tooltip("The time a producing factory will remain satisfied for (seconds).")]
	public float FactorySatisfactionAllowedDelay;

	[Tooltip("The length of each company income sample (seconds).")]
	public float IncomeRateSampleLength = 1.0f;

	/// <summary>
	/// With the defaults of 1-second samples and a 20-sample window, the income rate covers the
	/// last 20 seconds.
	/// </summary>
	[Tooltip("The size of the window used to calculate a company's income rate (samples).")]
	public int IncomeWindowSize = 20;

	[Tooltip("The maximum Time.scale to allow when doing time skips.")]
	public float TimeSkipMaxScale = 120.0f;

	[Tooltip("Cooldown of the time skip tech ability (seconds).")]
	public float TimeSkipCooldown = 60.0f;

	/// <summary>
	/// With the default MonthDuration of 600 seconds, one real hour advances the in-game calendar
	/// by six months.
	/// </summary>
	public int StartYear = 2200;

	[Tooltip("The real duration of one in-game month (seconds).")]
	public float MonthDuration = 600.0f;

	[Tooltip("Weight added to demand generation for each factory producing that item, if there are no demanders.")]
	public int ProductionLackingDemandWeight = 8;

	[Tooltip("Weight added to demand generation for each factory consuming that item that does not have a corresponding producer.")]
	public int ConsumerLackingProductionWeight = 10;

	[Tooltip("The size of a planet surface, in tiles.")]
	public Vector2Int PlanetTileSize;

	[Tooltip("Distance between systems.")]
	public float SystemBuffer = 10.0f;

	[Tooltip("Minimum distance required between planets.")]
	public float PlanetBuffer = 4.0f;

	[Tooltip("The cost to upgrade a planet to each level.")]
	public int[] PlanetUpgradeCost;

	[Tooltip("Factory efficiency levels in order of increasing efficiency.")]
	public EfficiencyLevelData[] FactoryEfficiencies;

	/// <summary>
	/// A 10 by 8 tile size gives 80. An unset Vector2Int is zero on both axes and gives zero area.
	/// </summary>
	public int PlanetArea => PlanetTileSize.x * PlanetTileSize.y;

	/// <summary>
	/// Recomputed on every read by summing each tier's weight, so weights 3, 2 and 1 return 6.
	/// FactoryEfficiencies must be assigned, because a null array makes the foreach throw.
	/// </summary>
	public int TotalEfficiencyWeight
	{
		get
		{
			int sum = 0;
			foreach (EfficiencyLevelData data in FactoryEfficiencies)
			{
				sum += data.OccurenceWeight;
			}
			return sum;
		}
	}

	[Header("Cargo Particles")]
	[DisplayName("Initial Speed Unload")]
	public float CargoParticleInitialSpeedUnload = 1.0f;
	[DisplayName("Initial Acceleration Unload")]
	public float CargoParticleAccelerationUnload = 1.0f;
	[DisplayName("Initial Speed Load")]
	public float CargoParticleInitialSpeedLoad = 1.0f;

	public TradeRoute TradeRoutePrefab;
	public Spaceship SpaceshipPrefab;

	[Header("Technology")]
	public TechnologyData NewSystemsTech;

	[Header("Game Config")]
	public PeriodicInt NewGameMoney;

	[Header("Generation")]
	public TextAsset GreekAlphabet;
	public TextAsset ConstellationNames;
	public ProduceableList AllRecipes;
	public ResourceDataList AllResources;
	public TechnologyDataList AllTechnology;
	public BiomeDataList AllBiomes;
	public ColorList StarColors;

	[Tooltip("List of system specs in the order they should be used. The last will be repeated to infinity.")]
	public SystemGeneratorSpec[] SystemSpecs;

	public bool DoNotDemandIngredients;

	[Tooltip("The prefab for a solar system.")]
	public SolarSystem SystemPrefab;

	[Tooltip("The prefab for a planet.")]
	public Planet PlanetPrefab;

	[Tooltip("The prefab for an orbit.")]
	public Orbit OrbitPrefab;

	[Tooltip("The prefab for a factory.")]
	public Factory FactoryPrefab;

	[Header("Audio")]
	[Tooltip("Time after a selection to prevent hover sounds.")]
	[DisplayName("Select Hover Cooldown")]
	public float AudioSelectHoverCooldown = 1.0f;

	[Tooltip("Sound to play when the player attempts to place an invalid route.")]
	public AudioClip InvalidRouteAudio;

	[Tooltip("Sound to play when the player unlocks a new system.")]
	public AudioClip NewSystemAudio;

	[Header("Save/Load")]
	public SaveLoadObjects ObjectsList;
}
