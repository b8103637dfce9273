/*
 * Shows a pooled particle, labelled with the filled amount, when the watched planet reports a
 * satisfied demand for the selected resource. Awake hooks the pool so each particle object it
 * creates frees itself when its animation finishes. The subscribe and unsubscribe overrides attach
 * and detach the demand handler as the planet target changes.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Triggers a pooled <see cref="ParticleObject"/> whenever a demand associated with the parent <see cref="ResourceData"/> is filled.
/// </summary>
public class DemandFilledEmitter : SelectorListenerBehavior<Planet, ResourceData> {

    // Begin Unity interface.

    protected override void Awake()
    {
        base.Awake();

        Particle.OnInitializeNewObject += OnInitializeNewParticle;
    }

    protected override void SubscribeEvents1( Planet target )
    {
        base.SubscribeEvents1( target );

        target.OnDemandSatisified += OnDemandSatisfied;
    }

    protected override void UnsubscribeEvents1( Planet target )
    {
        base.UnsubscribeEvents1( target );

        target.OnDemandSatisified -= OnDemandSatisfied;
    }

    // End Unity interface.

    private void OnDemandSatisfied( Planet sender, DemandSatisfiedEventArgs args )
    {
        // Demands for other resource types are ignored; only one matching ParentSelectedObject2
        // emits a particle.
        if( args.ResourceType != ParentSelectedObject2 )
        {
            return;
        }

        ParticleObject particle = AllocateParticle();
        Text particleText = particle.GetComponent<Text>();

        if( particleText )
        {
            // A value of 5 shows as "[5]"; a particle with no Text component is fired unlabelled.
            particleText.text = string.Format( "[{0}]", args.Value );
        }

        particle.Fire( transform, transform );
    }

    private ParticleObject AllocateParticle()
    {
        GameObject particleInstance = Particle.Allocate();
        ParticleObject particle = particleInstance.GetComponent<ParticleObject>();

        // OnParticleAnimationFinished deactivates the object again before freeing it to the pool.
        particleInstance.SetActive( true );

        return particle;
    }

    private void OnInitializeNewParticle( GameObjectPool sender, GameObject arg )
    {
        // Hooked from the pool's new-object event rather than in AllocateParticle, so allocating
        // adds no further subscriptions.
        arg.GetComponent<ParticleObject>().OnAnimationFinished += OnParticleAnimationFinished;
    }

    private void OnParticleAnimationFinished( ParticleObject obj )
    {
        obj.gameObject.SetActive( false );
        m_particles.Remove( obj );
        Particle.Free( obj.gameObject );
    }

    [Tooltip( "Pool controlling the emission of the particle objects." )]
    public GameObjectPool Particle;

    private List<ParticleObject> m_particles = new List<ParticleObject>();

}
