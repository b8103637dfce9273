/*
 * Plays the tracks in m_tracks in random order on an AudioSource it finds or adds in Awake,
 * checking every frame whether a new track is needed.
 */
using UnityEngine;

using System.Collections.Generic;

public class MusicManager : PeriodicBehavior
{
    private List<AudioClip> m_clipBuffer = new List<AudioClip>();

    [SerializeField]
    public AudioClip[] m_tracks;

    private AudioSource m_audioSource;

    protected override void Awake()
    {
        base.Awake();
        
        m_audioSource = gameObject.GetOrAddComponent<AudioSource>();
    }

    protected override void Update()
    {
        base.Update();
        
        // No clip yet, or playback time at zero, triggers a new pick; with one track it replays,
        // otherwise the previous clip is left out of the draw.
        if (m_audioSource.clip == null || m_audioSource.time == 0f)
        {
            m_clipBuffer.Clear();
            m_clipBuffer.AddRange(m_tracks);

            // Remove current clip from buffer, if it's playable.
            if (m_clipBuffer.Count > 1)
                m_clipBuffer.Remove(m_audioSource.clip);

            // Play another one.
            m_audioSource.clip = RandomUtility.Element(m_clipBuffer);
            m_audioSource.Play();
        }
    }
}
