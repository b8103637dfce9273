using UnityEngine;

/// <summary>
/// Colours this object's LineRenderer with a blend from Color1 to Color2; Blend (0 to 1) is driven
/// by the object's animation.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class GlobalColorLerper : MonoBehaviour
{
    [SerializeField]
    private GlobalColor m_color1;
    [SerializeField]
    private GlobalColor m_color2;
    public float Blend;

    public GlobalColor Color1 { get { return m_color1; } set { m_color1 = value; Update(); } }

    private void Update()
    {
        if (m_color1)
        {
            LineRenderer line = GetComponent<LineRenderer>();
            line.startColor = line.endColor = m_color2 ? Color.Lerp(m_color1.Color, m_color2.Color, Blend) : m_color1.Color;
        }
    }
}
