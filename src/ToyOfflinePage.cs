/*
 * Slides this page into place when shown and out of view when hidden, then destroys it. Show
 * starts the page below its resting spot, offset by a share of the scaled UI height, and tweens it
 * back up; when that ends, the button clicks are hooked up. Either button or Escape unhooks the
 * clicks and calls Hide, which tweens the page down, dispatches the hidden event and destroys the
 * object. _isMoving blocks Escape and clicks while a tween runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToyOfflinePage : PageController
{
	public UIButton _homeButton;
	public UIButton _continueButton;
	
	
	/// <summary>
	/// Set true by Show or Hide and cleared only when that tween finishes.
	/// </summary>
	private bool _isMoving = false;
	
	
private void Start(){}
	
	
private void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape) && !_isMoving )
		{
			Debug.Log("Escape/Back");
			DisableButtons();
			Hide();
		}
	}
	
	public override void Show()
	{
		_isMoving = true;
		Vector3 pos = transform.localPosition;
		
		int yOffset = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight()*SLIDE_OFFSET_MULTIPLIER);
		// pos still holds the resting position, so it becomes the tween target.
		transform.localPosition = new Vector3(pos.x,pos.y-yOffset,pos.z);
		
		
		UITweener tween = TweenPosition.Begin(gameObject,SLIDE_TIME,pos);
		
		EventDelegate.Add(tween.onFinished, new EventDelegate.Callback(OnShowComplete));
	}
	
	
	private void OnShowComplete()
	{
		Debug.Log("OnShowComplete");
		// UITweener.current is the tween now finishing; detaching keeps this handler from firing
		// again.
		EventDelegate.Remove(UITweener.current.onFinished, new EventDelegate.Callback(OnShowComplete));
		
		EnableButtons();
		_isMoving = false;
	}
	
	public override void Hide()
	{
		_isMoving = true;
		
		DisableButtons();
		
		Vector3 pos = transform.localPosition;
		int yOffset = Mathf.RoundToInt(MainSceneController.Instance.GetScaledUIHeight()*SLIDE_OFFSET_MULTIPLIER);
		pos.y -= yOffset;
		
		UITweener tween = TweenPosition.Begin(gameObject,SLIDE_TIME,pos);
		
		EventDelegate.Add(tween.onFinished, new EventDelegate.Callback(OnHideComplete));
	}
	
	
	private void OnHideComplete()
	{
		EventDelegate.Remove(UITweener.current.onFinished, new EventDelegate.Callback(OnHideComplete));
		
		_isMoving = false;
		
		// Dispatched before Destroy, so listeners still see a live object.
		DispatchHiddenEvent();
		
		Destroy(gameObject);
		
	}
	
	public override void Init(object o){}
	
	private void EnableButtons()
	{
		EventDelegate.Add(_homeButton.onClick,new EventDelegate.Callback(HandleBtnClick));
		EventDelegate.Add(_continueButton.onClick,new EventDelegate.Callback(HandleBtnClick));
	}
	
	
	
	private void DisableButtons()
	{
		EventDelegate.Remove(_homeButton.onClick,new EventDelegate.Callback(HandleBtnClick));
		EventDelegate.Remove(_continueButton.onClick,new EventDelegate.Callback(HandleBtnClick));
	}
	
	private void HandleBtnClick()
	{
		if(!_isMoving)
		{
			UIButton btn = UIButton.current;
			// Both buttons act the same here: they close the page.
			if(btn == _homeButton || btn == _continueButton)
			{
				DisableButtons();
				Hide();
			}
		}
	}
	
	
}
