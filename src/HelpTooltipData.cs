/*
 * A tooltip asset with a title and body text. Each request replaces the body's {NewSystemCost}
 * placeholder with the game's current next-system cost. It supplies no icon, an empty flavor text
 * and a white color.
 */
using UnityEngine;

[CreateAssetMenu]
public class HelpTooltipData : ScriptableObject, ITooltipContent
{
    public string Title = "";
    [TextArea(2, 6)]
    public string Text = "";

	public string GetDisplayName() => Title;

	public string GetTooltipText()
    {
        return ReplaceWildcards(Text);
    }

    public string GetFluffText()
    {
        return "";
    }

    static string ReplaceWildcards(string text)
    {
        if (text.Contains("{NewSystemCost}"))
        {
            text = text.Replace("{NewSystemCost}", InGameManager.Instance.NextSystemCost.ToString());
        }
        return text;
    }

    public Sprite GetIcon(Vector2 size)
    {
        return null;
    }

    public Color GetColor()
    {
        return Color.white;
    }
}
