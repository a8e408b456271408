using UnityEngine;
using System;

public class IntroSceneController : AbstractSceneController {

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public override void HideScene()
    {
		// Nothing to animate, so the hide completes immediately and synchronously.
		OnHideComplete(EventArgs.Empty);
	}
	public override void ShowScene()
	{
		
	}

}
