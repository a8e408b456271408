/*
 * Keeps extra UIButton components on one GameObject in step with the first: each frame the first's
 * isEnabled changes, the others recolor to match.
 */
using UnityEngine;

[UnityEngine.AddComponentMenu("NGUI/Interaction/Button Mulitple Fix")]
public class UIButtonMultiFix : MonoBehaviour
{
	private UIButton[] buttons = null;
	
	private bool _isEnabled;

	public void Start ()
	{
		buttons = gameObject.GetComponents<UIButton>();
		_isEnabled = buttons[0].isEnabled;
	}

	public void Update()
	{
		if(buttons.Length == 0 || buttons[0].isEnabled == _isEnabled) return;
		_isEnabled = buttons[0].isEnabled;
		
		for(int i=1;i<buttons.Length;i++)
		{
			buttons[i].UpdateColor(_isEnabled, false);
		}
	}
	
	
}
