using UnityEngine;

/// <summary>
/// Makes an object face the solar system's origin
/// </summary>
public class FaceSolarSystemOrigin : PeriodicBehavior {

    protected override void Start()
    {
        base.Start();
        Refresh();
    }

    private void Refresh()
    {
        // Position relative to the solar system, so the angle is measured around its origin and
        // not in world space.
        Vector3 pos = GetComponentInParent<SolarSystem>().transform.InverseTransformPoint( transform.position );
        pos.Normalize();

        // Atan2 gives radians in the range -pi to pi from the x axis, so pi/2 becomes 90 degrees
        // before Offset is added.
        float rad = Mathf.Atan2( pos.y, pos.x );

        transform.localRotation = Quaternion.AngleAxis( Mathf.Rad2Deg * rad + Offset, Vector3.forward );
    }

    [Tooltip( "Angle offset in degrees." )]
    public float Offset = 0.0f;
}
