/*
 * Holds per-system generation settings: the planet specs to draw from, a planet count range,
 * whether to spread picks across specs, the orbit radius range, and an optional forced angle
 * relative to the anchor system.
 */
using UnityEngine;

[CreateAssetMenu]
public class SystemGeneratorSpec : ScriptableObject
{
	public PlanetGeneratorSpec[] PlanetSpecs;
	
	[Tooltip("The number of planets that will be in this system.")] 
	public Range1Di PlanetCount = new Range1Di(1, 8);
	
	[Tooltip("If set, will use as much variety in planets from the spec list as possible.")]
	public bool MinimizeRepeats = true;
	
	public Range1D OrbitRadius = new Range1D( 2, 8 );
	
	[Tooltip("If non-negative, forces the spawn angle of the system relative to the anchor system (degrees CCW from right).")] 
	public float OffsetAngle = -1f;
}
