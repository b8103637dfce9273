/*
 * Spins the object continuously in local space at a speed picked once per axis between MinSpeed
 * and MaxSpeed. It can optionally start from random angles.
 */
using UnityEngine;

public class RotateOverTime : PeriodicBehavior
{
    public bool RandomizeStartX;
    public bool RandomizeStartY;
    public bool RandomizeStartZ;

    public bool UnscaledTime;

    [Tooltip("Min rotation speed, in degrees per second.")]
    public Vector3 MinSpeed;
    
    [Tooltip("Max rotation speed, in degrees per second.")]
    public Vector3 MaxSpeed;

    private Vector3 m_rotSpeed;

    protected override void Start()
    {
        base.Start();

        var startEuler = transform.localRotation.eulerAngles;

        if (RandomizeStartX)
        {
            // The 360f literal selects the float overload, giving any angle from 0 to 360 rather
            // than whole degrees.
            startEuler.x = Random.Range(0, 360f);
        }

        if (RandomizeStartY)
        {
            startEuler.y = Random.Range(0, 360f);
        }

        if (RandomizeStartZ)
        {
            startEuler.z = Random.Range(0, 360f);
        }

        transform.localRotation = Quaternion.Euler(startEuler);

        m_rotSpeed = new Vector3(Random.Range(MinSpeed.x, MaxSpeed.x), Random.Range(MinSpeed.y, MaxSpeed.y),
            Random.Range(MinSpeed.z, MaxSpeed.z));
    }

    protected override void Update()
    {
        base.Update();

        // Unscaled time keeps the spin going when Time.timeScale is 0.
        float deltaTime = UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
        // Right-multiplying applies the step on local axes; at 90 degrees per second, a 0.02
        // second frame turns 1.8 degrees.
        transform.localRotation *= Quaternion.Euler(m_rotSpeed * deltaTime);
    }
}
