using UnityEngine;

public class ScrollButton : MonoBehaviour {
	public delegate void ButtonClickDelegate(GameObject go);
	public ButtonClickDelegate onButtonClick;
	
	/// <summary>
	/// Maximum movement on each axis, in world units, that still counts as a click rather than a
	/// drag.
	/// </summary>
	public int threshold = 3;
	
	private Vector3 _startPosition;
	public UIButton _button;
	
	private void Start () {
		if(null == _button) {
			_button = gameObject.GetComponent<UIButton>();
		}
		
		// Without a UIButton on the object no press listener is attached and no click is ever
		// sent.
		if( null != _button)
			UIEventListener.Get(gameObject).onPress += OnButtonPress;
	}
	
	private void OnDestroy () {
		if( null != _button )
			UIEventListener.Get(gameObject).onPress -= OnButtonPress;
	}
	
	private void OnButtonPress (GameObject go, bool isDown) {
		Debug.Log( string.Format( "OnButton{0} object:{1}", isDown?"Press":"Release", go ) );
		if( isDown ) {
			// The button's own position is compared, so the list scrolling it away is detected as
			// a drag.
			_startPosition = go.transform.position;
		} else {
			Vector3 delta = go.transform.position - _startPosition;
			
			Debug.Log( string.Format("delta: (x:{0} y:{1} z:{2})",delta.x, delta.y, delta.z) );
			
			//this is a hack since I don't know how to get the threshold taken into account in the UI event chain
			//it will also handle dispatching the click on mouse release
			if(Mathf.Abs(delta.x) < threshold && Mathf.Abs(delta.y) < threshold) {
				Debug.Log("time to dispatch!");
				if(null != onButtonClick)
					onButtonClick(gameObject);
			}
		}
	}
	
	private void Update () {
	
	}
}
