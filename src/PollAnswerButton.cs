/*
 * Holds the parts of one poll answer button and frees its texture on destroy, unloading it as a
 * resource when isResource is set and destroying it otherwise, with exceptions only logged.
 */
using UnityEngine;

public class PollAnswerButton : MonoBehaviour {
	
	public UITexture imageTexture;
	public UILabel answerCaption;
	public GameObject loader;
	public UIButton answerButton;
	
	public bool isResource;
	
	void OnDestroy ()
	{
		try
		{
			if (isResource)
			{
				Resources.UnloadAsset (imageTexture.mainTexture);
			}
			else
			{
				Destroy (imageTexture.mainTexture);
			}
		}
		catch (System.Exception e)
		{
			Debug.LogWarning ("Can't destroy answer button texture: " + e);
		}
	}
}
