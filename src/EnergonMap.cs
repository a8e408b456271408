using System.Collections;
using UnityEngine;

/// <summary>
/// Map of the two sides' energon totals.
/// </summary>
public class EnergonMap : MonoBehaviour
{
	public UILabel autobotEnergonLabel;
	public UILabel decepticonEnergonLabel;

	private ServerHandler _server;

	/// <summary>
	/// Asks the backend for both totals, keeps and saves them in DataManager.Energon, then shows
	/// them; a failed call shows the totals already known.
	/// </summary>
	public void UpdateEnergonCounts()
	{
		if (_server == null)
		{
			_server = gameObject.AddComponent<ServerHandler>();
			_server.OnServerEvent += HandleOnServerEvent;
		}
		_server.GetEnergon();
	}

	private void HandleOnServerEvent(ServerHandler server, Hashtable response)
	{
		if (response != null && response[ServerHandler.KEY_RESULT] as string == ServerHandler.RESULT_SUCCESS
			&& DataManager.TakeEnergonTotals(response))
		{
			DataManager.Energon.Save();
		}
		autobotEnergonLabel.text = DataManager.Energon.AutobotEnergon.ToString();
		decepticonEnergonLabel.text = DataManager.Energon.DecepticonEnergon.ToString();
	}
}
