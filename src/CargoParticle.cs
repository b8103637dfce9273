/*
 * Moves a pooled cargo sprite from an origin to a target transform and returns it to the pool on
 * arrival. Fire sets it up: position, facing, starting speed and arrival radius. Update moves it
 * in a straight line toward the target's current position. Speed grows only while the target is a
 * planet.
 */
using UnityEngine;

public class CargoParticle : PeriodicBehavior {
    private Transform m_target;
    private Planet m_targetPlanet;
    private float m_speed;
    private float m_arrivalRadiusSq;

    public Transform Target {
        get {
            return m_target;
        }
        set {
            m_target = value;
            // Caches the target's Planet component so Update does not have to look it up each
            // frame. The Planet is null for non-planet targets.
            m_targetPlanet = GameObjectUtility.GetComponent<Planet>(m_target);
        }
    }

    private Vector3 ToTarget {
        get {
            return Target.position - transform.position;
        }
    }

    protected override void Update() {
        base.Update();

        // Acceleration applies only when unloading onto a planet, using scaled time unlike the
        // camera.
        if(m_targetPlanet != null) {
            m_speed += GlobalManager.Instance.GlobalData.CargoParticleAccelerationUnload * Time.deltaTime;
        }

        Vector3 toTargetCache = ToTarget;
        Vector3 normTargetCache = toTargetCache.normalized;

        transform.position += normTargetCache * m_speed * Time.deltaTime;

        Vector3 toTargetNew = ToTarget;
        // Arrival is checked against the distance before the move, or as an overshoot when the new
        // offset points back against the old one (negative dot product). Either case clears the
        // target and frees the object to the pool.
        if(toTargetCache.sqrMagnitude <= m_arrivalRadiusSq || Vector3.Dot(toTargetNew, toTargetCache) < 0f) {
            m_target = null;
            m_targetPlanet = null;
            InGameManager.Instance.CargoParticlePool.Free(gameObject);
        }
    }

    public void Fire(Transform origin, Transform target) {
        gameObject.SetActive(true);
        Target = target;
        transform.position = origin.position;

        Vector3 toTarget = ToTarget;
        // Turns the sprite so its local X axis points at the target.
        transform.right = toTarget;

        Planet planet = origin.GetComponent<Planet>();
        if(planet != null) {
            // Starting from a planet shifts the spawn point out to the planet's surface along the
            // travel direction.
            transform.position += toTarget.normalized * planet.Radius;
            m_speed = GlobalManager.Instance.GlobalData.CargoParticleInitialSpeedLoad;
        } else {
            m_speed = GlobalManager.Instance.GlobalData.CargoParticleInitialSpeedUnload;
        }

        Spaceship ship = target.GetComponent<Spaceship>();
        if(ship) {
            // Cargo heading to a ship is scaled by the ship owner's tech move-speed multiplier.
            m_speed *= ship.Owner.ShipMoveSpeedMultiplier;
        }

        if(m_targetPlanet) {
            // Planets count as reached at their surface. Other targets need to come within 0.1
            // units, which is squared to match sqrMagnitude.
            m_arrivalRadiusSq = m_targetPlanet.Radius * m_targetPlanet.Radius;
        } else {
            m_arrivalRadiusSq = 0.1f * 0.1f;
        }
    }
}
