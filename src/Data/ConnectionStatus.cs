namespace Data
{
	/// <summary>
	/// Network state as DataManager last saw it; UNKNOWN until the first check.
	/// </summary>
	public enum ConnectionStatus
	{
		UNKNOWN,
		NONE,
		ONLINE
	}
}
