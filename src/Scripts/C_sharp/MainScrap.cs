/// <summary>
/// Keys for the single UniqueScrap registered for each type.
/// </summary>
public enum MainScrap
{
	SteamEngine = 0,
	Propeller = 1,
	WoodDeposit = 2,
}
