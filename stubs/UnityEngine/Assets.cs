// Stand-in for Unity's UnityEngine.Sprite (no image data), TextAsset and CanvasGroup.
namespace UnityEngine
{
    public class Sprite : Object { }

    public class TextAsset : Object
    {
        [SerializeField] string m_Text = "";
        public TextAsset() { }
        public TextAsset(string text) { m_Text = text; }
        public string text => m_Text;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }
}
