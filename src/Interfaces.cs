using System;
using UnityEngine;

/// <summary>
/// Something a company owns (ships), counted by Company.CountOwnedObjects.
/// </summary>
public interface IOwned
{
}

public interface IDisplayName
{
	string GetDisplayName();
}

public static class IDisplayNameUtilities
{
	/// <summary>
	/// Raised when an object's display name changes, so name labels refresh.
	/// </summary>
	public static event Action<IDisplayName> OnDisplayNameChanged;

	public static void NotifyDisplayNameChanged(IDisplayName obj)
	{
		if (OnDisplayNameChanged != null)
		{
			OnDisplayNameChanged(obj);
		}
	}
}

/// <summary>
/// Highlighted together with a hovered object it relates to (Selectable.ShouldCoHover).
/// </summary>
public interface ICoHoverable
{
	bool ShouldCoHover(object other);
}

public interface IIcon
{
	Sprite GetIcon(Vector2 size);
}

public interface IHasColor
{
	Color GetColor();
}

public interface ITooltipContent : IDisplayName, IIcon, IHasColor
{
	string GetTooltipText();

	string GetFluffText();
}

/// <summary>
/// Something DragManager can drag onto an IDragReceiver.
/// </summary>
public interface IDraggable : ICoHoverable
{
}

public interface IDragReceiver
{
	bool CanReceive(IDraggable dragged);

	void Drop(IDraggable draggable);
}

/// <summary>
/// Finds the child object that shows the given key.
/// </summary>
public interface IQueryChildrenBy<T>
{
	GameObject Query(T key);
}
