/// <summary>
/// Selects which static tool instance Tool.GetMainTool returns.
/// </summary>
public enum MainTool
{
	FishRod = 0,
	CrowBar = 1,
	Telescope = 2,
}
