/*
 * Holds per-planet generation settings: which productions and demands a planet may draw from, how
 * many of each, and an optional forced spawn angle. Both getters follow one rule. If an explicit
 * list or a level cap is set, they return the explicit entries plus every candidate at or below
 * the cap. Otherwise they return the game manager's allowed set as is.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu]
public class PlanetGeneratorSpec : ScriptableObject
{
	[Tooltip("Set of produceables this planet may select from. If empty, uses all productions.")]
	[SerializeField] 
	[FormerlySerializedAs("AllowedProduction")]
	Produceable[] m_allowedProduction;

	[Tooltip("If set, this planet may select from any production up to this level.")]
	[SerializeField]
	int m_allowAllProdUpToLevel;

	[Tooltip("Set of demands this planet may select from. If empty, uses all demands.")]
	[SerializeField] 
	[FormerlySerializedAs("AllowedDemands")]
	ResourceData[] m_allowedDemands;

	[Tooltip("If set, this planet may select from any demands up to this level.")]
	[SerializeField]
	int m_allowAllDemandsUpToLevel;

	public Range1Di ProductionCount = new Range1Di( 1, 1 );
	public Range1Di DemandCount = new Range1Di( 1, 1 ); 

	[Tooltip("If non-negative, forces the spawn angle of the planet (degrees CCW from right).")]
	public float OffsetAngle = -1f;

	public IEnumerable<Produceable> GetAllowedProduction()
	{
		// The serialized array must exist because its Length is read. An empty array together with
		// a cap of 0 falls through to the global allowed list.
		if( m_allowedProduction.Length != 0 ||
			m_allowAllProdUpToLevel > 0 )
		{
			List<Produceable> allowedProduction = new List<Produceable>();
			foreach( Produceable produceable in m_allowedProduction )
			{
				allowedProduction.AddUnique( produceable );
			}

			// Level-capped candidates come from the full production set here, whereas the demand
			// getter draws its capped candidates from the allowed demand set.
			foreach( Produceable production in InGameManager.Instance.GetAllProduction() )
			{
				// Example: with an empty list and a cap of 2, every production of level 1 or 2 is
				// allowed.
				if( production.GetLevel() <= m_allowAllProdUpToLevel )
				{
					allowedProduction.AddUnique( production );
				}
			}

			return allowedProduction;
		}
		else
		{
			return InGameManager.Instance.GetAllowedProduction();
		}
	}

	public IEnumerable<ResourceData> GetAllowedDemands()
	{
		if( m_allowedDemands.Length != 0 ||
			m_allowAllDemandsUpToLevel > 0 )
		{
			List<ResourceData> allowedDemands = new List<ResourceData>();
			foreach( ResourceData demandable in m_allowedDemands )
			{
				allowedDemands.AddUnique( demandable );
			}

			foreach( ResourceData demandable in InGameManager.Instance.GetAllowedDemands() )
			{
				if( demandable.Level <= m_allowAllDemandsUpToLevel )
				{
					allowedDemands.AddUnique( demandable );
				}
			}

			return allowedDemands;
		}
		else
		{
			return InGameManager.Instance.GetAllowedDemands();
		}
	}
}
