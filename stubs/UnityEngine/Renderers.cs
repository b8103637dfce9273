// Stand-in for Unity's UnityEngine.Renderer, SpriteRenderer, SpriteMask and LineRenderer: kept state, nothing is drawn.
using System;

namespace UnityEngine
{
    public class Renderer : Component { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class SpriteMask : Renderer { }

    public class LineRenderer : Renderer
    {
        [SerializeField] Vector3[] m_Positions = new Vector3[0];
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;

        public int positionCount
        {
            get => m_Positions.Length;
            set => Array.Resize(ref m_Positions, Math.Max(0, value));
        }
        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
    }
}
