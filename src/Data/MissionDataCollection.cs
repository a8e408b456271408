/*
 * Builds the mission list from a decoded Hashtable through MissionData.Create and counts in
 * ItemCount the missions that are already available and are not polls.
 */
using System;
using System.Collections;

namespace Data
{
	public class MissionDataCollection
	{
		public int ItemCount = 0;
		
		public MissionDataCollection() {}
			
		public string Version { get; private set; }		
		public MissionData[] Missions { get; private set; }

		public static MissionDataCollection Create (Hashtable hash)
		{ 
			MissionDataCollection data = new MissionDataCollection();
			
			data.Version = hash["version"] as string;
			
			ArrayList missions = (hash["missions"] as ArrayList);			
			MissionData[] missionArray = new MissionData[missions.Count];
			
			int i = 0;
			// The foreach casts every element to Hashtable, so a list entry of another type throws
			// InvalidCastException.
			foreach (Hashtable missionHash in missions) {
			    MissionData missionData = MissionData.Create(missionHash);
				missionArray[i] = missionData;
				
				DateTime currentTime = System.DateTime.Now;
				// Compares DateAvailable directly with the current local time's Ticks, read again
				// for each mission; polls never add to ItemCount.
				if (currentTime.Ticks >= missionData.DateAvailable && missionData.Type != MissionData.MissionType.Poll) {
					data.ItemCount++;
				}
				
				i++;
			}
			
			data.Missions = missionArray;
			
			return data;
		}
		
		/// <summary>
		/// Linear search that returns the first mission with a matching id, or null when none
		/// matches.
		/// </summary>
		public MissionData GetMissionFromId (string id) 
		{
			foreach (MissionData mission in Missions)
			{
				if (mission.Id == id)  {
					return mission;
				}
			}

			return null;
		}
		
		public override string ToString ()
		{			
			return string.Format ("[MissionDataCollection: Version={0}, Missions={1}]", Version, Missions);
		}

	}
}
