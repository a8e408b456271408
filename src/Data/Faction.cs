namespace Data
{
	/// <summary>
	/// The side a player joins. The numbers are saved in the user file, so they must not change.
	/// </summary>
	public enum Faction
	{
		Null = 0,
		Autobot,
		Decepticon
	}
}
