using UnityEngine;

/// <summary>
/// Marks where a planned route leg is blocked. Show is called every frame while blocked; the marker
/// hides itself once Show has not been called for m_hideDelay seconds.
/// </summary>
public class ConnectionRaycastErrorMarker : SingletonBehavior<ConnectionRaycastErrorMarker>
{
    [SerializeField]
    private GameObject m_marker;

    [SerializeField]
    private float m_hideDelay = 0.1f;

    private float m_lastShowTime;

    public void Show(Vector2 worldPoint)
    {
        m_marker.transform.position = worldPoint;
        m_marker.SetActive(true);
        m_lastShowTime = Time.unscaledTime;
    }

    protected override void Update()
    {
        base.Update();
        if (m_marker.activeSelf && Time.unscaledTime - m_lastShowTime > m_hideDelay)
        {
            m_marker.SetActive(false);
        }
    }
}
