/*
 * Draws a closed circle outline by placing evenly spaced points on the LineRenderer each time
 * Radius is set to a new value; nothing is drawn until then.
 */
using UnityEngine;

/// <summary>
/// Draws a circle outline of Radius around this object through its LineRenderer.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class CircleRenderer : MonoBehaviour
{
    [Tooltip("Number of line segments of the circle.")]
    [SerializeField]
    private int m_segments = 64;

    private float m_radius = -1f;

    public float Radius
    {
        get { return m_radius; }
        set
        {
            if (m_radius == value)
                return;
            m_radius = value;
            LineRenderer line = GetComponent<LineRenderer>();
            // One extra point repeats the first to close the loop: 64 segments give 65 points,
            // 2π/64 apart.
            line.positionCount = m_segments + 1;
            for (int i = 0; i <= m_segments; i++)
            {
                float angle = i * 2f * Mathf.PI / m_segments;
                line.SetPosition(i, new Vector3(Mathf.Cos(angle), Mathf.Sin(angle)) * m_radius);
            }
        }
    }
}
