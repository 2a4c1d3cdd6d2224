/// <summary>
/// Sound categories that Sources.PlaySound turns into random clips.
/// </summary>
public enum SoundPack
{
	FindScrap = 0,
	MetalImpact = 1,
	CrowImpact = 2,
	RemoveScrap = 3,
	WoodImpact = 4,
	CushionImpact = 5,
	HeavyMetal = 6,
}
