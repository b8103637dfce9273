/*
 * Moves a sprite or UI image from an origin transform to a destination along an optional sideways
 * arc. Fire places it at the origin's center, stores both endpoints and plays its Animation; while
 * m_useTravelDistance is set, Update recomputes the position every frame from m_travelDistance, so
 * it follows moving endpoints. AnimFinished relays the end of the animation through
 * OnAnimationFinished.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ParticleObject : PeriodicBehavior
{
    private Transform m_origin;
    private Transform m_destination;

    /// <summary>
    /// Sideways offset at the midpoint of the path; 0 gives a straight line.
    /// </summary>
    private float m_parabolaHeight;

    [SerializeField]
    [HideInInspector]
    private bool m_useTravelDistance;

    [SerializeField]
    [HideInInspector]
    private float m_travelDistance;

    public event Action<ParticleObject> OnAnimationFinished;

    public void SetSprite(Sprite sprite, Color color)
    {
        SpriteRenderer sr = GetComponentInChildren<SpriteRenderer>();
        Image img = GetComponentInChildren<Image>();
        
        // A SpriteRenderer is preferred over an Image when both exist among the children.
        if (sr)
        {
            sr.sprite = sprite;
            sr.color = color;
        }
        else if (img)
        {
            img.sprite = sprite;
            img.color = color;
        }
        else
            Debug.LogError("ParticleObject '" + name + "' does not have a SpriteRenderer or Image.", this);
    }

    public void Fire(Transform origin, Transform destination)
    {
        Fire(origin, destination, 0.0f);
    }

    public void Fire(Transform origin, Transform destination, float parabolaHeight)
    {
        RectTransform originRT = origin as RectTransform;
        // For a RectTransform, the rect's center is used instead of its pivot.
        transform.position = originRT
          ? originRT.TransformPoint(originRT.rect.center)
          : origin.position;

        m_origin = origin;
        m_destination = destination;
        m_parabolaHeight = parabolaHeight;

        Animation anim = GetComponent<Animation>();
        if (anim)
            anim.Play();
    }

    protected override void Update()
    {
        base.Update();

        if (m_useTravelDistance)
        {
            // 0 is the origin and 1 the destination; Fire must have run so both transforms are
            // stored.
            m_travelDistance = Mathf.Clamp01(m_travelDistance);

            RectTransform originRT = m_origin as RectTransform;
            RectTransform destRT = m_destination as RectTransform;

            Vector2 originPos = originRT
                ? originRT.TransformPoint(originRT.rect.center)
                : m_origin.position;
            Vector2 destinationPos = destRT
                ? destRT.TransformPoint(destRT.rect.center)
                : m_destination.position;

            Vector2 position = destinationPos * m_travelDistance + originPos * (1.0f - m_travelDistance);

            Vector2 direction = destinationPos - originPos;
            // Crossing forward with the direction turns it 90 degrees counterclockwise: (1, 0)
            // gives (0, 1), so a positive height bends the path to the left of travel.
            Vector2 perpendicular = Vector3.Cross(Vector3.forward, direction);
            perpendicular.Normalize();

            // Peaks at 1 halfway and is 0 at both ends: a travel of 0.25 gives -4 * 0.0625 + 1 =
            // 0.75.
            float parabolaValue = -4.0f * ((m_travelDistance - 0.5f) * (m_travelDistance - 0.5f)) + 1.0f;

            position += perpendicular * m_parabolaHeight * parabolaValue;

            transform.position = position;
        }
    }

    // Called by animation system because C# is stupid and can't assign an event to an animation.
    public void AnimFinished()
    {
        if (OnAnimationFinished != null)
            OnAnimationFinished(this);
    }
}
