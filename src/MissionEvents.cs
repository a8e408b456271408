/*
 * Navigation event kinds, and the handler signature that missions raise them through.
 */
using UnityEngine;
public class MissionEvents {
	public enum MissionEvent {
		GoBack,
		GoNext,
		GoMenu,
		GoHome
	}
	
	public delegate void MissionEventHandler(IMission mission, MissionEvent e);
}
