/// <summary>
/// How clicks select: Default, or picking the next stop of a route being created.
/// </summary>
public enum SelectionMode
{
	Default = 0,
	CreateTradeRoute = 1,
}

/// <summary>
/// Which list of a route stop a good is in: unloaded there, or loaded there.
/// </summary>
public enum GoodsPolicy
{
	Import = 0,
	Export = 1,
}

/// <summary>
/// How ships go on past the last stop: back along the stops, or on to the first.
/// </summary>
public enum LoopBehavior
{
	Backtrack = 0,
	Loop = 1,
}

public enum InventoryChangeEvent
{
	None = 0,
	ItemAdded = 1,
	ItemRemoved = 2,
}

public enum TechnologyChangeType
{
	Added = 0,
	Removed = 1,
}

public enum FactoryChangedType
{
	Added = 0,
	Removed = 1,
}

/// <summary>
/// Stored as one byte in save headers; saves without it are Manual.
/// </summary>
public enum SaveType : byte
{
	Manual = 0,
	Autosave = 1,
}
