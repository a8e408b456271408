/*
 * Base for scene controllers: subclasses implement show and hide, then call OnHideComplete to
 * raise HideComplete once hiding ends.
 */
using UnityEngine;
using System;

public abstract class AbstractSceneController : MonoBehaviour {
	
    public event EventHandler HideComplete;
	protected virtual void OnHideComplete(EventArgs e) {
		EventHandler handler = HideComplete;
		if(null != handler)
			handler(this, e);
	}
    
    
    public abstract void ShowScene();	
	public abstract void HideScene();
}
