/*
 * Shows a flying icon for each item produced by the Factory that the base class hands over through
 * SubscribeEvents and UnsubscribeEvents. OnItemProduced allocates a pooled ParticleObject, gives
 * it the item's icon and color, and fires it from this transform toward a target. Particles in
 * flight are tracked in m_particles. Each one returns itself to the pool when its animation ends,
 * and all are freed on disable or when the selection changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProducedItemEmitter : SelectorListenerBehavior<Factory>
{
    [Tooltip("Pool controlling the emission of the particle objects.")]
    public GameObjectPool Particle;
    [Tooltip("The particles will animate toward this object.")]
    public Transform Target;
    [Tooltip("The particles will animate toward the appropriate child of this object.")]
    public Component QueryTarget;
    [Tooltip("Height of the arc to add to the lerp.")]
    public float ParabolaHeight;

    // Unfortunately there doesn't seem to be a way to choose Unity Objects based on interfaces.
    protected override void DoOnValidate()
    {
        base.DoOnValidate();

        if (QueryTarget != null && !(QueryTarget is IQueryChildrenBy<ResourceData>))
        {
            Debug.LogError("QueryTarget is not a IQueryChildrenBy<ResourceData>", this);
            QueryTarget = null;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Each object the pool creates gets its animation-finished handler once, here, rather than
        // on every allocation; OnDestroy detaches it.
        Particle.OnInitializeNewObject += OnInitializeNewParticle;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        ResetParticles();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Particle.OnInitializeNewObject -= OnInitializeNewParticle;
    }

    protected override void SubscribeEvents(Factory target)
    {
        base.SubscribeEvents(target);
        target.OnItemProduced += OnItemProduced;
    }

    protected override void UnsubscribeEvents(Factory target)
    {
        base.UnsubscribeEvents(target);
        target.OnItemProduced -= OnItemProduced;
    }

    protected override void OnParentSelectedObjectChanged()
    {
        base.OnParentSelectedObjectChanged();
        ResetParticles();
    }

    private void OnItemProduced(Factory sender, ResourceData item)
    {
        var particle = AllocateParticle();
        particle.SetSprite(item.GetIcon(new Vector2(32, 32)), item.Color);

        var actualTarget = Target;

        // With no QueryTarget, or a query that finds nothing, the particle flies to Target
        // instead.
        var query = QueryTarget as IQueryChildrenBy<ResourceData>;
        if (query != null)
        {
            var go = query.Query(item);
            if (go)
            {
                actualTarget = go.transform;
            }
            else
            {
                Debug.LogError("Query for '" + item.name + "' returned no target.", this);
            }
        }

        particle.Fire(transform, actualTarget, ParabolaHeight);
    }

    private void ResetParticles()
    {
        // Frees every tracked particle, including ones still mid-flight, then empties the list.
        foreach (var obj in m_particles)
        {
            Particle.Free(obj.gameObject);
        }
        m_particles.Clear();
    }

    private ParticleObject AllocateParticle()
    {
        var go = Particle.Allocate();
        var parObj = go.GetComponent<ParticleObject>();
        // Activated here because finished particles are deactivated before being freed.
        go.SetActive(true);
        m_particles.Add(parObj);

        return parObj;
    }

    private void OnInitializeNewParticle(GameObjectPool sender, GameObject arg)
    {
        var parObj = arg.GetComponent<ParticleObject>();
        parObj.OnAnimationFinished += OnParticleAnimationFinished;
    }

    private void OnParticleAnimationFinished(ParticleObject obj)
    {
        obj.gameObject.SetActive(false);
        m_particles.Remove(obj);
        Particle.Free(obj.gameObject);
    }

    private List<ParticleObject> m_particles = new List<ParticleObject>();
}
