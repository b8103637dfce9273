/*
 * Pairs a resource asset with a count and passes the resource's name, icon, tooltip and color
 * through for UI, giving empty text, a null icon or white when no resource is set. Save writes the
 * resource reference and then the quantity, and the static Load reads them back in that order to
 * build a new stack.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class ItemStack : ITooltipContent, IDisplayName, IIcon, IHasColor, ICoHoverable
{
    #region Save/Load
    public void Save(SaveWriter writer)
    {
        writer.WriteScriptableObject(Item);
        writer.Write(Quantity);
    }
    // Static because you can't assign 'this' in C#.
    public static ItemStack Load(SaveReader reader)
    {
        // Must read in the same order Save writes: resource reference first, then quantity.
        ResourceData item = reader.ReadScriptableObject<ResourceData>();
        int quantity = reader.ReadInt32();
        return new ItemStack(item, quantity);
    }
    #endregion

    public ResourceData Item;
    public int Quantity;

    public ItemStack(ResourceData item, int quantity)
    {
        Item = item;
        Quantity = quantity;
    }

    #region IDisplayName implementation
    public string GetDisplayName()
    {
        // Passes the quantity on to the resource's own name lookup.
        return Item != null ? Item.GetDisplayName(Quantity) : "";
    }
    #endregion

    #region IIcon implementation
    public Sprite GetIcon(Vector2 size)
    {
        return Item != null ? Item.GetIcon(size) : null;
    }
    #endregion

    #region ITooltipContent implementation
    public string GetTooltipText()
    {
        return Item != null ? Item.GetTooltipText() : "";
    }

    public string GetFluffText()
    {
        return Item != null ? Item.GetFluffText() : "";
    }
    #endregion

    #region ICoHoverable implementation
    public bool ShouldCoHover(object other)
    {
        // Both sides are typed object, so this is plain reference equality rather than Unity's
        // overloaded object comparison; it co-hovers only with the very same resource asset.
        return other == (object)Item;
    }
    #endregion

    #region IHasColor implementation
    public Color GetColor()
    {
        // The bool test is Unity's object test, which also treats a destroyed asset as missing.
        return Item ? Item.GetColor() : Color.white;
    }
    #endregion
}
