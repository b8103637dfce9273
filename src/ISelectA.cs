using System;

/// <summary>
/// A source of a selection that listeners below it follow. Covariant, so a selector of Planet
/// also serves listeners of Component, Selectable or object.
/// </summary>
public interface ISelectA<out T>
{
	T SelectedObject { get; }

	void SubscribeSelectedObjectChanged(Action callback);

	void UnsubscribeSelectedObjectChanged(Action callback);
}
