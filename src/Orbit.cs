/*
 * Draws a planet's orbit as a circle whose radius is the planet's distance from its parent's
 * origin, turning the circle toward the planet every frame, in the editor too; Planet.Start spawns
 * one per planet.
 */
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(CircleRenderer))]
[ExecuteInEditMode]
public class Orbit : PeriodicBehavior
{
    [Tooltip("The planet this orbit is for.")]
    [SerializeField]
    [FormerlySerializedAs("m_planet")]
    public Planet Planet;

    private CircleRenderer m_circleRenderer;

    protected override void Awake()
    {
        base.Awake();
        m_circleRenderer = GetComponent<CircleRenderer>();
    }

    protected override void Update()
    {
        base.Update();

        if (Planet == null)
        {
            m_circleRenderer.Radius = 0.0f;
            return;
        }

        Vector2 localPosition = Planet.transform.localPosition;
        m_circleRenderer.Radius = localPosition.magnitude;

        // Example: a planet at (0, 5) gives radius 5 and a 90 degree turn about z.
        transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(localPosition.y, localPosition.x) * Mathf.Rad2Deg, Vector3.forward);
    }
}
