/*
 * Base component for one mission section: a section receives mission data through Init and reports
 * to its listener through DispatchEvent. ResizeImage scales a 1250x493 image to the UI height less
 * 160.
 */
using UnityEngine;
using Data;
public class AbstractMissionSection : MonoBehaviour {
	public delegate void MissionSectionHandler(AbstractMissionSection section, object o);
	public event MissionSectionHandler OnMissionEvent;
	
	public virtual void Init(MissionData data) {
		
	}
	
	protected void DispatchEvent(object o) {
		if(OnMissionEvent != null) { 
			OnMissionEvent(this, o);
		}
	}

	/// <summary>
	/// The image is scaled to fill the height and may overflow the width. Example: UI 1024x800
	/// gives out_h 640, scale about 1.298, out_w 1623. For "right", offsetX is (1623-1024)/2 = 299,
	/// so x = -299 puts the right edge on the screen edge. Any other align value leaves the
	/// position unchanged.
	/// </summary>
	public void ResizeImage(UITexture ImageHolder, string align="center") {
		// target image dims
		int w = 1250;
		int h = 493;

		// target screen height
		int out_h = MainSceneController.Instance.GetScaledUIHeight() - 80 - 80;

		float kh = out_h / (float)h;
		int out_w = Mathf.RoundToInt(w * kh);

		ImageHolder.width = out_w;
		ImageHolder.height = out_h;
		if(align == "center") {
			ImageHolder.gameObject.transform.localPosition = new Vector3(0, 0, 0);
		} else if(align == "right") {
			int offsetX = Mathf.RoundToInt((out_w - MainSceneController.Instance.GetScaledUIWidth()) / 2);
			ImageHolder.gameObject.transform.localPosition = new Vector3(-(offsetX), 0, 0);
		} else if(align == "left") {
			int offsetX = Mathf.RoundToInt((out_w - MainSceneController.Instance.GetScaledUIWidth()) / 2);
			ImageHolder.gameObject.transform.localPosition = new Vector3(offsetX, 0, 0);
		}
	}	
}
