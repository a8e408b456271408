/*
 * On Start, writes eight random fake notifications as JSON to data/notifications.json. Each one is
 * a Hashtable with a fixed message, random id and version strings, and a "true" or "false" viewed
 * flag. A Notification wraps that table and mirrors its keys as typed properties. Only the
 * Hashtables are encoded with MiniJSON and passed to FileUtility.Write.
 */
using UnityEngine;
using System;
using System.Collections;

public class Sandbox : MonoBehaviour {
	private const string VIEWED = "viewed";
	private const string FALSE = "false";
	private const string TRUE = "true";
	private const string DATA_PATH = "data/notifications.json";
	
	private ArrayList _list;

	// Use this for initialization
	void Start () {
		ArrayList list = new ArrayList();
		
		_list = GenerateFakeNotificationArray(8);
		foreach (Notification n in _list) {
			list.Add(n.Data);
		}
		
		string encoded = MiniJSON.JsonEncode(list);
		FileUtility.Write(DATA_PATH, encoded);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private ArrayList GenerateFakeNotificationArray (int count) {
		ArrayList array = new ArrayList();
		for (int i = 0; i < count; i ++) {
			array.Add(GenerateFakeNotification());
		}
		return array;
	}
	
	private Notification GenerateFakeNotification () {
		Hashtable table = new Hashtable();
		table["notification"] = "hello";
		table["id"] = UnityEngine.Random.Range(100000,999999).ToString();
		table["version"] = UnityEngine.Random.Range(100000000,999999999).ToString();
		// The integer Range excludes its upper bound, so this yields 0 or 1, splitting viewed
		// roughly evenly.
		table[VIEWED] = UnityEngine.Random.Range(0,2) == 0 ? FALSE : TRUE;
		return Notification.Create(table);
	}
	
	private class Notification {
		
		public string Message { get; private set; }
		public string Id { get; private set; }
		public string Version { get; private set; }
		public bool Viewed { get; private set; }
		public Hashtable Data { get; private set; }
		
		public static Notification Create(Hashtable data) {
			return new Notification() {
				Data = data,
				Message = data["notification"] as string,
				Id = data["id"] as string,
				Version = data["version"] as string,
				Viewed = string.Equals(data[VIEWED] as string, TRUE)
				
			};
		}
		
		public void SetViewed(bool v) {
			// It writes the Hashtable as well as the property, so a later encode of Data reflects
			// the change.
			Data[VIEWED] = v ? Sandbox.TRUE : Sandbox.FALSE;
			Viewed = v;
		}
	}
}
