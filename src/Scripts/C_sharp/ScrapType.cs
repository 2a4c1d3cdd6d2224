/// <summary>
/// Placement modes: projected, dropped, unique slot, or both kinds combined.
/// </summary>
public enum ScrapType
{
	Projectable = 0,
	UniquePlace = 1,
	ProjectAndPlace = 2,
	Dropable = 3,
	DropableAndPlace = 4,
}
