namespace UI
{
	/// <summary>
	/// Actions that can be bound to keys. Serialized in scenes, so the numbers must stay.
	/// </summary>
	public enum PlayerActionType
	{
		None = 0,
		CreateTradeRoute = 1,
		AddPlanetToRoute = 2,
		DeleteStop = 3,
		AddNewSystem = 4,
		SelectPreviousNode = 5,
		SelectNextNode = 6,
		SelectInnerNode = 7,
		SelectOuterNode = 8,
		TogglePauseMenu = 9,
	}
}
