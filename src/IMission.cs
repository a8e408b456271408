/// <summary>
/// A mission page shown inside the missions page: identity missions and polls.
/// </summary>
public interface IMission
{
	event MissionEvents.MissionEventHandler OnMissionEvent;

	void Init(Data.MissionData data);
	bool IsMoving();
	void Next();
	void Back();
}
