/*
 * Goods and the recipes that make them share one abstract base, Produceable, which exposes factory
 * image, production checks, level, icon, name, tooltip and color. ResourceData is a single item
 * that produces one unit of itself into an inventory. RecipeData turns input quantities into
 * output quantities and forwards display queries to its first output. An enabled recipe registers
 * itself with each ingredient, which builds the reverse "ingredient for" list shown in resource
 * tooltips. Generation weights come from the in-game manager, and SpaceshipData describes ship
 * classes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Serialization;

public abstract class Produceable : PeriodicScriptableObject, ITooltipContent, IDisplayName, IIcon, IHasColor
{
    [Tooltip("Base time in seconds it takes to produce this item.")]
    public float Interval = 20.0f;

	[Tooltip("Generation of this item stops accruing weight when this many exist. 0 = none")]
    public int SoftMaxProduction = 0;

	[Tooltip("Generation of this item stops accruing weight when this many exist. 0 = none")]
	public int SoftMaxDemand = 0;

	// if production stock falls below this amount weighting is added to this item as long as it's production stock is below this amount
	[Tooltip( "Generation of this item has weight added as long as there are fewer than this many." )]
	public int SoftMinProduction = 0;

	/// <summary>
	/// Holds one delegate instance, so callers can reuse it instead of converting the method group
	/// each time. A null produceable weighs zero.
	/// </summary>
	public static readonly Func<Produceable, float> GetProductionOccurrenceWeightLambda = GetProductionOccurrenceWeight;

	public static float GetProductionOccurrenceWeight( Produceable produceable )
	{
		if( produceable == null )
		{
			return 0.0f;
		}

		return InGameManager.Instance.GetProduceWeight( produceable );
	}

	public abstract Sprite GetFactoryImage();
	public abstract bool CanProduce( Inventory inventory );
	public abstract void Produce( Inventory inventory, Action<ResourceData> perItemCallback = null );
	public abstract int GetLevel();

	// IIcon
	public abstract Sprite GetIcon( Vector2 size );

	// Inherited from IDisplayName/ITooltipContent
	public abstract string GetDisplayName();
	public abstract string GetTooltipText();
	public abstract string GetFluffText();

	// IHasColor
	public abstract Color GetColor();
}

public class ProduceableList : ScriptableObjectList<Produceable> { }

[CreateAssetMenu]
public class RecipeData : Produceable, ICoHoverable
{
	[Tooltip("Items that are used to produce this recipe.")]
	public RecipeComponent[] Inputs;

	[Tooltip("Items that are produced by this recipe.")]
	public RecipeComponent[] Outputs;

	[NonSerialized] private List<ResourceData> m_ingredients;
	[NonSerialized] private List<ResourceData> m_products;

	/// <summary>
	/// Returns the highest Level among all inputs and outputs: inputs at levels 1 and 2 with an
	/// output at 3 give 3. With no components it returns 0. Every component must have a Resource
	/// assigned.
	/// </summary>
	public int Level
	{
		get
		{
			int highestLevel = 0;
			foreach( RecipeComponent component in Inputs )
			{
				highestLevel = Mathf.Max( highestLevel, component.Resource.Level );
			}

			foreach( RecipeComponent component in Outputs )
			{
				highestLevel = Mathf.Max( highestLevel, component.Resource.Level );
			}

			return highestLevel;
		}
	}

	public IEnumerable<ResourceData> Ingredients
	{
		get
		{
			// Built once on first read and then cached. Duplicates are dropped, so inputs of 2
			// Iron and 1 Iron list Iron once. Because the field is NonSerialized, the cache starts
			// empty on each load, and edits to Inputs after the first read are not reflected.
			if( m_ingredients == null )
			{
				m_ingredients = new List<ResourceData>();
				foreach( RecipeComponent component in Inputs )
				{
					if( !m_ingredients.Contains( component.Resource ) )
					{
						m_ingredients.Add( component.Resource );
					}
				}
			}

			return m_ingredients;
		}
	}

	public IEnumerable<ResourceData> Products
	{
		get
		{
			if( m_products == null )
			{
				m_products = new List<ResourceData>();

				foreach( RecipeComponent component in Outputs )
				{
					if( !m_products.Contains( component.Resource ) )
					{
						m_products.Add( component.Resource );
					}
				}
			}

			return m_products;
		}
	}

	[Serializable]
    public class RecipeComponent
    {
		[Tooltip("The resource.")]
		public ResourceData Resource;

		[Tooltip("The quantity of the resource.")]
		public int Quantity = 1;

        public RecipeComponent(ResourceData resource, int quantity)
        {
            Resource = resource;
            Quantity = quantity;
        }

        public override string ToString()
        {
            return Quantity.ToString() + " " + Resource.name;
        }
    }

	/// <summary>
	/// Registration runs here, so a resource lists only recipes whose assets have been enabled.
	/// This call also builds the Ingredients cache early.
	/// </summary>
	protected override void OnEnable()
	{
		base.OnEnable();

		// Register self as consumer of ingredients
		foreach( ResourceData ingredient in Ingredients )
		{
			ingredient.RegisterConsumer( this );
		}
	}

	public bool HasProduct( ResourceData resource )
	{
		foreach( RecipeComponent outputResource in Outputs )
		{
			if( outputResource.Resource == resource )
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Color, factory image, icon, name, tooltip and fluff all come from the first output alone.
	/// With no outputs they fall back to white, null or an empty string.
	/// </summary>
	public override Color GetColor()
	{
		if( Outputs.Length == 0 )
		{
			return Color.white;
		}

		return Outputs[0].Resource.GetColor();
	}

	public override Sprite GetFactoryImage()
	{
		if( Outputs.Length == 0 )
		{
			return null;
		}

		return Outputs[0].Resource.GetFactoryImage();
	}

	// Gets the weight of this recipe occurring
	public float GetProductionOccurrenceWeight()
	{
		// Calls the static overload for each output, which works because ResourceData is a
		// Produceable. Outputs weighing 4 and 2 average to 3, and a recipe with no outputs weighs
		// 0.
		float weight = 0.0f;

		// Average of the weights of all outputs
		if( Outputs.Length > 0 )
		{
			foreach( RecipeComponent outputResource in Outputs )
			{
				weight += GetProductionOccurrenceWeight( outputResource.Resource );
			}

			weight /= Outputs.Length;
		}

		return weight;
	}

	/// <summary>
	/// Every input must be present in full and every output must fit. Space is checked against the
	/// inventory before any inputs are removed, so the space they would free is not counted. A
	/// recipe with no outputs is never producible, even when the other checks pass.
	/// </summary>
	public override bool CanProduce( Inventory inventory )
	{
		// Check for inputs
		foreach( RecipeComponent component in Inputs )
		{
			if (!inventory.Contains(component.Resource, component.Quantity))
			{
				return false;
			}
		}

		// Check for free space
		foreach( RecipeComponent component in Outputs )
		{
			if( !inventory.CanAdd( component.Resource, component.Quantity ) )
			{
				return false;
			}
		}

		return Outputs.Length > 0;
	}

	/// <summary>
	/// Nothing is rechecked here, so callers are expected to call CanProduce first. The callback
	/// fires once per output component, not once per unit, so an output of 3 Steel triggers it
	/// once.
	/// </summary>
	public override void Produce( Inventory inventory, Action<ResourceData> perItemCallback = null )
	{
		// Remove inputs
		foreach( RecipeComponent component in Inputs )
		{
			inventory.Remove( component.Resource, component.Quantity );
		}

		// Add outputs
		foreach( RecipeComponent component in Outputs )
		{
			inventory.Add( component.Resource, component.Quantity );
			perItemCallback?.Invoke( component.Resource );
		}
	}

	public override int GetLevel()
	{
		return Level;
	}

	public override Sprite GetIcon( Vector2 size )
	{
		if( Outputs.Length == 0 )
		{
			return null;
		}

		return Outputs[0].Resource.GetIcon( size );
	}

	public override string GetDisplayName()
	{
		if( Outputs.Length == 0 )
			return "";

		return Outputs[0].Resource.GetDisplayName();
	}

	public override string GetTooltipText()
	{
		if( Outputs.Length == 0 )
			return "";

		return Outputs[0].Resource.GetTooltipText();
	}

	public override string GetFluffText()
	{
		if( Outputs.Length == 0 )
			return "";

		return Outputs[0].Resource.GetFluffText();
	}

	/// <summary>
	/// Returns true when other is one of this recipe's input or output resources, compared by
	/// reference.
	/// </summary>
	public bool ShouldCoHover( object other )
	{
		foreach( var item in Inputs )
		{
			if( item.Resource == other )
			{
				return true;
			}
		}

		foreach( var item in Outputs )
		{
			if( item.Resource == other )
			{
				return true;
			}
		}

		return false;
	}
}

[CreateAssetMenu]
public class ResourceData : Produceable
{
	[Tooltip("The display name of this resource.")]
	public string DisplayName = "";

	[Tooltip("The plural display name of this resource.")]
	public string DisplayNamePlural = "";

	[Tooltip("Gameplay notes about this resource.")] 
	[TextArea(2,4)]
	public string DescriptionShort = "";

	[Tooltip("A short flavor text about this resource.")]
	[TextArea( 2, 4 )]
	public string FluffShort = "";

	[Tooltip("32x32 icon for this resource.")]
	public Sprite IconSmall;

	[Tooltip("The primary color of this resource's icon.")]
	public Color Color = Color.white;

	[Tooltip("Is this a resource that can be harvested?")]
	public bool IsRaw = true;

	[Tooltip("The level of this resource.")]
	public int Level = 1;

	[Tooltip("The value of this resource.")]
	public int Value = 10;

	[Tooltip("Level of technology resource to grant when this resource is consumed (zero-based).")]
	public int TechValueLevel = -1;

	private List<RecipeData> m_isIngredientFor = new List<RecipeData>();  // which recipe(s) consumes this product
	private ReadOnlyCollection<RecipeData> m_isIngredientForReadOnly;
	public IList<RecipeData> IsIngredientFor
	{
		get
		{
			// The read-only wrapper is created once over the live list, so later registrations
			// show through it while callers cannot modify it.
			if( m_isIngredientForReadOnly == null )
			{
				m_isIngredientForReadOnly = new ReadOnlyCollection<RecipeData>( m_isIngredientFor );
			}

			return m_isIngredientForReadOnly;
		}
	}

	public readonly static Func<ResourceData, float> GetDemandOccurrenceWeightLambda = GetDemandOccurrenceWeight;

	public void RegisterConsumer( RecipeData recipe )
	{
		m_isIngredientFor.AddUnique( recipe );
	}

	// Gets the weight of this Resource being occurring
	public static float GetDemandOccurrenceWeight( ResourceData resource )
	{
		if( resource == null )
		{
			return 0.0f;
		}

		return InGameManager.Instance.GetDemandWeight( resource );
	}

	public string GetDisplayName( int quantity )
	{
		// The plural is used for any quantity other than 1, including 0 and negatives, when it is
		// set. With quantity 3 this returns the plural, with 1 the singular, and an empty plural
		// falls back to the singular.
		if( quantity != 1 && !string.IsNullOrEmpty( DisplayNamePlural ) )
		{
			return DisplayNamePlural;
		}
		else
		{
			return DisplayName;
		}
	}

	public override Color GetColor()
    {
        return Color;
    }

	public override Sprite GetFactoryImage()
	{
		return null;
	}

	public override bool CanProduce(Inventory inventory)
	{
		if (inventory == null)
		{
			throw new ArgumentNullException("inventory");
		}

		// A resource produces exactly one unit of itself, so the only check is whether one more
		// fits.
		return inventory.CanAdd(this);
	}

	public override void Produce(Inventory inventory, Action<ResourceData> perItemCallback = null)
	{
		inventory.Add(this);
		perItemCallback?.Invoke(this);
	}

	public override int GetLevel()
	{
		return Level;
	}

	public override Sprite GetIcon( Vector2 size )
	{
		return IconSmall;
	}

	public override string GetDisplayName()
	{
		return DisplayName;
	}

	/// <summary>
	/// Builds the text in a fixed order, with sections joined by blank lines: the raw-resource
	/// line, a "Manufactured from" block for each recipe, the recipes that use this resource, then
	/// the short description.
	/// </summary>
	public override string GetTooltipText()
	{
		string tooltip = "";

		if( IsRaw )
		{
			tooltip = StringUtility.Join( "\n\n", tooltip, string.Format( "Raw Resource (Level {0})", Level ) );
		}

		// Manufactured from
		foreach( var recipe in GlobalManager.Instance.FindRecipesWithOutput( this ) )
		{
			if( recipe.Inputs.Length > 0 )
			{
				tooltip = StringUtility.Join( "\n\n", tooltip, "Manufactured from:" );
				foreach( var input in recipe.Inputs )
				{
					tooltip += "\n" + '•' + " " + input.Quantity + " " + input.Resource.GetDisplayName();
				}
			}
		}

		// Input for
		if( m_isIngredientFor.Count > 0 )
		{
			tooltip = StringUtility.Join( "\n\n", tooltip, "Ingredient for:" );

			foreach( RecipeData recipe in m_isIngredientFor )
			{
				tooltip += "\n" + '•' + " " + recipe.GetDisplayName();
			}
		}

		// Stats
		tooltip = StringUtility.Join( "\n\n", tooltip, DescriptionShort );

		return tooltip;
	}

	public override string GetFluffText()
	{
		return FluffShort;
	}
}

public class ResourceDataList : ScriptableObjectList<ResourceData> { }

[CreateAssetMenu]
public class SpaceshipData : PeriodicScriptableObject, IDisplayName
{
	[Tooltip("The display name for this class of ship.")]
	public string DisplayName = "";

	[Tooltip("The cost of building this ship.")]
	public int Cost = 100;

	[Tooltip("The base speed this ship will move at (units/sec).")]
	public float BaseSpeed = 1.0f;

	[Tooltip("The turn speed of the ship (degrees/sec).")]
	public float TurnSpeed = 90.0f;

	[Tooltip("The number of items a ship of this type can carry at once.")]
	public int Capacity = 20;

	[Tooltip("The time it takes to load one item (seconds).")]
	public float LoadTime = 2.0f;

	[Tooltip("The time it takes to unload one item (seconds).")]
	public float UnloadTime = 2.0f;

	[Tooltip("Technology required to buy or upgrade to this ship.")]
	public TechnologyData RequiredTech;

	[Tooltip("Ship classes this ship can upgrade to.")]
	public SpaceshipData[] CanUpgradeTo;

	public GameObject VisualsPrefab;
	public GameObject VisualsPrefabB;

	public GameObject SelectVisuals()
	{
		// Returns the alternate prefab on roughly 1 call in 1000, and only when it is assigned.
		// Otherwise it returns the regular prefab.
		if( VisualsPrefabB && UnityEngine.Random.value <= 0.001f )
		{
			return VisualsPrefabB;
		}
		else
		{
			return VisualsPrefab;
		}
	}

	public string GetDisplayName() => DisplayName;
}

public class SpaceshipDataList : ScriptableObjectList<SpaceshipData> { }
