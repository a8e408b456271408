using UnityEngine;
using System;

public class MenuSceneController : AbstractSceneController {

	// Use this for initialization
	void Start () {
		Debug.Log ("IntroSceneController.Start");
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public override void HideScene()
    {
		Debug.Log ("do stuff to hide the scene here!");
		// Completes synchronously, so the next scene loads during this call.
		OnHideComplete(EventArgs.Empty);
	}
	public override void ShowScene()
	{
		
	}
}
