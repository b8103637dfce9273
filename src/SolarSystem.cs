using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A generated star system that owns its planets as child objects. Every live instance is kept in
/// Instances from Awake until OnDestroy.
/// </summary>
public class SolarSystem : PeriodicBehavior, ISaveLoadable
{
    /// <summary>
    /// Shared by all systems. Placement and name uniqueness both read it, so a system already
    /// counts as existing once its Awake has run.
    /// </summary>
    public static List<SolarSystem> Instances = new List<SolarSystem>();

    public static event System.Action<SolarSystem> OnSystemAdded;

    [Tooltip("The specification to use to generate this system.")]
    public SystemGeneratorSpec Specification;

    [SerializeField]
    private string m_displayName;

    /// <summary>
    /// Cleared once the system has been generated or loaded, so that Start does not lay out planets
    /// a second time.
    /// </summary>
    [SerializeField]
    private bool m_needsGenerate = true;

    /// <summary>
    /// The distance from the system centre to the outer edge of its farthest planet. It stays 0 for
    /// a system with no planets.
    /// </summary>
    public float Radius { get; private set; }

    /// <summary>
    /// The name is created lazily on first read, so saves without a stored name still show one.
    /// </summary>
    public string DisplayName
    {
        get
        {
            if (string.IsNullOrEmpty(m_displayName))
            {
                GenerateSystemName();
            }
            return m_displayName;
        }
    }

    /// <summary>
    /// The name is written even when it is null or empty. Loading then leaves it unset, and it is
    /// generated again on first read.
    /// </summary>
    public void Save(SaveWriter writer)
    {
        writer.Write(m_displayName);
    }

    public void Load(SaveReader reader)
    {
        // Older saves do not hold a name, so they are not read here. The name is then generated on
        // first access.
        if (reader.Metadata.Version >= 5)
        {
            m_displayName = reader.ReadString();
        }
    }

    /// <summary>
    /// Loaded planets are already children of this object, so only the radius needs to be rebuilt
    /// from them.
    /// </summary>
    public void PostLoad()
    {
        RecalculateRadius();
        m_needsGenerate = false;
    }

    protected override void Awake()
    {
        base.Awake();

        Instances.Add(this);

        if (OnSystemAdded != null)
        {
            OnSystemAdded(this);
        }
    }

    protected override void Start()
    {
        base.Start();

        // Systems set up in the scene or created by GenerateNew still need generating. Loaded ones
        // only need their radius.
        if (m_needsGenerate)
        {
            Generate();
        }
        else
        {
            RecalculateRadius();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        Instances.Remove(this);
    }

    /// <summary>
    /// Creates a new system. Varies the system type created depending how many systems already exist.
    /// </summary>
    public static void CreateNew()
    {
        // Play a sound.
        GlobalManager.Instance.UiAudioSource.PlayOneShot(GlobalManager.Instance.GlobalData.NewSystemAudio);

        // Create a new system.
        int specIndex = Mathf.Clamp(Instances.Count, 0, GlobalManager.Instance.GlobalData.SystemSpecs.Length - 1);
        // Systems beyond the last spec reuse it. With 3 specs and 5 existing systems, index 2 is
        // used.
        SolarSystem system = GenerateNew(GlobalManager.Instance.GlobalData.SystemSpecs[specIndex]);

        // Pan to the system.
        CameraControl.Instance.FocusOn(system.transform.position, 2.0f);
    }

    /// <summary>
    /// Instantiating the prefab runs Awake, which adds the system to Instances before Generate
    /// positions it against the others.
    /// </summary>
    public static SolarSystem GenerateNew(SystemGeneratorSpec specification)
    {
        SolarSystem system = SaveLoad.InstantiatePersistent(GlobalManager.Instance.GlobalData.SystemPrefab);
        system.Specification = specification;
        system.Generate();

        return system;
    }

    private void Generate()
    {
        if (Specification == null)
        {
            throw new System.InvalidOperationException("System '" + this.name + "' has no Specification.");
        }

        // A spec that allows no planets leaves the system empty. It is also not repositioned and
        // stays marked for generation.
        if (Specification.PlanetCount.Max <= 0)
        {
            return;
        }

        if (Specification.PlanetSpecs.Length == 0)
        {
            throw new System.InvalidOperationException("System spec '" + Specification.name + "' has no PlanetSpecs.");
        }

        // Specs are drawn from a pool that refills once it is empty. When MinimizeRepeats is set,
        // every spec is used once before any repeats.
        int count = Specification.PlanetCount.Random();
        List<Planet> planets = new List<Planet>();
        List<PlanetGeneratorSpec> specsToUse = new List<PlanetGeneratorSpec>();

        for (int i = 0; i < count; i++)
        {
            if (specsToUse.Count == 0)
            {
                specsToUse.AddRange(Specification.PlanetSpecs);
            }
            PlanetGeneratorSpec spec = RandomUtility.Element(specsToUse);

            Planet planet = GeneratePlanet(spec);

            // Don't position the planet within or too close to others.
            bool overlaps = true;
            // This gives 21 placement attempts at most. If all of them overlap, the planet keeps
            // its last position and may overlap another.
            int iterationsLeft = 20;

            do
            {
                // Position the planet in a random spot around this system.
                float orbitRadius = Specification.OrbitRadius.Random();
                // A non-negative OffsetAngle fixes the direction in degrees, so only the orbit
                // radius varies between attempts. A negative value picks a random direction.
                float angle = spec.OffsetAngle >= 0.0f ? spec.OffsetAngle * Mathf.Deg2Rad : Random.Range(0.0f, Mathf.PI * 2.0f);
                planet.transform.localPosition = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * orbitRadius;

                overlaps = false;

                // Check if the planet overlaps any other existing ones.
                foreach (Planet existingPlanet in planets)
                {
                    Vector2 distance = planet.transform.localPosition - existingPlanet.transform.localPosition;
                    float radii = planet.Radius + existingPlanet.Radius + GlobalManager.Instance.GlobalData.PlanetBuffer;
                    // Squared distances are compared so no square root is needed. Two planets of
                    // radius 1 with a buffer of 0.5 must be at least 2.5 apart.
                    if (distance.sqrMagnitude < radii * radii)
                    {
                        overlaps = true;
                        break;
                    }
                }

                // Fail, stop trying to this position.
                if (!overlaps)
                {
                    break;
                }

                // Do a fixed nuber of iterations before defaulting to the last value regardless so we don't loop infinitely.
            } while (iterationsLeft-- > 0);

            planets.Add(planet);

            if (Specification.MinimizeRepeats)
            {
                specsToUse.Remove(spec);
            }

            // Update the system radius so the solar system can cover all planets orbits.
            float maxRadius = planet.Radius + planet.transform.localPosition.magnitude;
            // The radius only ever grows here. Example: a planet of radius 1 at distance 4 makes
            // the radius at least 5.
            Radius = Mathf.Max(Radius, maxRadius);
        }

        RandomizePosition();

        // This runs after positioning so the visible bounds include the new system's final place
        // and radius.
        InGameManager.Instance.RecalculateVisibleBounds();
        m_needsGenerate = false;
    }

    public void RecalculateRadius()
    {
        // Reset before recomputing, so that removed planets no longer enlarge the radius.
        Radius = 0.0f;
        Planet[] planets = GetComponentsInChildren<Planet>();
        foreach (Planet planet in planets)
        {
            // Update the system radius so the solar system can cover all planets orbits.
            float maxRadius = planet.Radius + planet.transform.localPosition.magnitude;
            Radius = Mathf.Max(Radius, maxRadius);
        }
    }

    /// <summary>
    /// Positions this system based on parameters and existing systems.
    /// </summary>
    private void RandomizePosition()
    {
        // The only system stays where it was placed.
        if (Instances.Count == 1)
        {
            return;
        }

        List<SolarSystem> systemsToUse = new List<SolarSystem>();
        systemsToUse.AddRange(Instances);
        systemsToUse.Remove(this);

        // A random existing system is chosen as the anchor. The new system is placed just touching
        // it, including the buffer, before any overlaps are resolved.
        SolarSystem parentSystem = RandomUtility.Element(systemsToUse);

        // Position the planet in a random spot around this system.
        float angle = Specification.OffsetAngle >= 0.0f ? Specification.OffsetAngle * Mathf.Deg2Rad : Random.Range(0.0f, Mathf.PI * 2.0f);
        Vector2 position = parentSystem.transform.position + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * (parentSystem.Radius + Radius + GlobalManager.Instance.GlobalData.SystemBuffer);

        int iterationsLeft = 20;
        do
        {
            bool overlaps = false;

            // Check if the planet overlaps any other existing ones.
            foreach (SolarSystem system in Instances)
            {
                if (system != this)
                {
                    Vector2 distance = position - (Vector2)system.transform.position;
                    float distanceMagnitude = distance.magnitude;
                    // This turns the offset into a unit direction. If the position exactly
                    // coincides with another system's centre, the result is not finite.
                    distance /= distanceMagnitude;
                    float radii = system.Radius + Radius + GlobalManager.Instance.GlobalData.SystemBuffer;
                    if (distanceMagnitude < radii)
                    {
                        // The position is pushed out along the line between the centres until it
                        // just clears that system. Other systems are checked again on the next
                        // pass.
                        position += distance * (radii - distanceMagnitude);
                        overlaps = true;
                    }
                }
            }

            // A pass with no overlaps accepts the position.
            if (!overlaps)
            {
                transform.position = position;
                return;
            }

            // Do a fixed nuber of iterations before defaulting to the last value regardless so we don't loop infinitely.
        } while (iterationsLeft-- > 0);

        // After 21 passes that still overlap, the whole placement starts again from a new random
        // anchor and angle. This call has no depth limit.
        RandomizePosition();
    }

    /// <summary>
    /// Gets the bounds of this system.
    /// </summary>
    public Rect CalculateBounds()
    {
        Vector2 position = transform.position;
        // The bounds are a square whose side is the diameter of the system.
        float width = Radius * 2.0f;

        return RectUtility.CreateCenteredSquare(position, width);
    }

    private void GenerateSystemName()
    {
        // Blank lines, including the empty halves of CRLF pairs, are dropped so no name part is
        // empty.
        string[] prefixes = GlobalManager.Instance.GlobalData.GreekAlphabet.text.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
        string[] suffixes = GlobalManager.Instance.GlobalData.ConstellationNames.text.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);

        int iterationsLeft = 20;
        // After 20 collisions the last name is kept even if it is a duplicate.
        while (iterationsLeft-- > 0)
        {
            // Keep track of whether this is unique among all systems.
            m_displayName = RandomUtility.Element(prefixes) + " " + RandomUtility.Element(suffixes);

            bool exists = false;
            foreach (SolarSystem system in Instances)
            {
                if (system != this && system.m_displayName == m_displayName)
                {
                    exists = true;
                    break;
                }
            }

            // This system name already has an equivalent system with it.
            if (!exists)
            {
                break;
            }

            // Do a fixed nuber of iterations before defaulting to the last value regardless so we don't loop infinitely.
        }
    }

    /// <summary>
    /// Creates a planet as a child of this system, then gives it factories and then demands.
    /// </summary>
    private Planet GeneratePlanet(PlanetGeneratorSpec planetSpec)
    {
        Planet planet = SaveLoad.InstantiatePersistent(GlobalManager.Instance.GlobalData.PlanetPrefab, transform);
        planet.GenerateName();

        planet.Biome = RandomUtility.Element(GlobalManager.Instance.GlobalData.AllBiomes.Elements);

        IEnumerable<Produceable> allowedProduction = planetSpec.GetAllowedProduction();
        if (planetSpec.ProductionCount.Max > 0 && !allowedProduction.Any())
        {
            Debug.LogError("PlanetGeneratorSpec '" + planetSpec.name + "' has no AllowedProduction.");
        }
        else
        {
            // The production pool refills once it is empty, so a planet repeats a product only
            // after every allowed product has been used.
            int productionToSpawn = planetSpec.ProductionCount.Random();
            List<Produceable> possibleProduction = new List<Produceable>();

            for (int i = 0; i < productionToSpawn; i++)
            {
                if (possibleProduction.Count == 0)
                {
                    possibleProduction.AddRange(allowedProduction);
                }

                Produceable production = RandomUtility.ElementWeighted(possibleProduction, Produceable.GetProductionOccurrenceWeightLambda);
                planet.AddFactory(production);

                possibleProduction.Remove(production);
            }
        }

        // Build demands.
        IEnumerable<ResourceData> allowedDemands = planetSpec.GetAllowedDemands();
        // A spec with no demands to choose from is logged and skipped rather than treated as an
        // error.
        if (planetSpec.DemandCount.Max > 0 && !allowedDemands.Any())
        {
            Debug.LogError("PlanetGeneratorSpec '" + planetSpec.name + "' has no AllowedDemands.");
        }
        else
        {
            int demandsToSpawn = planetSpec.DemandCount.Random();
            List<ResourceData> possibleDemands = new List<ResourceData>();
            // The filter runs after the factories are added, so a planet never demands what it
            // produces or what its factories consume.
            foreach (ResourceData demand in allowedDemands)
            {
                // Only use demands that aren't already in production or demanded elsewhere.
                if (!planet.ProducedResources.Contains(demand) && !planet.ConsumedIngredients.Contains(demand))
                {
                    possibleDemands.Add(demand);
                }
            }

            // Once the filtered pool runs out, the remaining demand slots are left empty. Unlike
            // production, this pool is not refilled.
            for (int i = 0; i < demandsToSpawn; i++)
            {
                // Can't spawn anymore demands because all possible demands have been exhausted.
                if (possibleDemands.Count <= 0)
                {
                    continue;
                }

                ResourceData demand = RandomUtility.ElementWeighted(possibleDemands, ResourceData.GetDemandOccurrenceWeightLambda);
                planet.AddDemand(demand);

                possibleDemands.Remove(demand);
            }
        }

        return planet;
    }
}
