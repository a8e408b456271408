/*
 * Shows an ad image that slides in on Start and slides away when dismissed. The bar closes it, and
 * the texture opens the URL given to LoadAd and then closes it. Closing tweens the object to
 * _slideToY and destroys it when iTween calls onSlideComplete by name.
 */
using UnityEngine;
using System.Collections;

public class AdController : MonoBehaviour {

	public UISprite _bar;
	public UITexture _texture;
	private string _url;
	
	public float _slideFromY = -1f;
	public float _slideFromDuration = .5f;
	
	public float _slideToY = -1f;
	public float _slideToDuration = .5f;
	
	// Use this for initialization
	void Start () {
		UIEventListener.Get(_bar.gameObject).onClick += CloseWindow;
		UIEventListener.Get(_texture.gameObject).onClick += ShowAd;
	
		Hashtable _props = new Hashtable();
		
		_props.Add("Y", _slideFromY);
		_props.Add("time", _slideFromDuration);
		
		iTween.MoveFrom(gameObject, _props);
	}
	
	private void CloseWindow(GameObject go)
	{
		transform.parent = null;
		
		Hashtable _props = new Hashtable();
		
		_props.Add("Y", _slideToY);
		_props.Add("time", _slideToDuration);
		_props.Add("onComplete", "onSlideComplete");
		_props.Add("onCompleteTarget", gameObject);
		
		iTween.MoveTo(gameObject, _props);
	}
	
	private void ShowAd(GameObject go)
	{
		Application.OpenURL(_url);
		CloseWindow(go);
	}
	
	private void onSlideComplete()
	{
		Destroy(gameObject);
	}
	
	public void LoadAd(string path, string url)
	{
		_url = url;
		StartCoroutine(LoadTexture(path));
	}
	
	private IEnumerator LoadTexture(string path)
	{
		// A path not found under Resources is fetched with WWW as a URL instead. Either way the
		// texture is then resized to its pixel size.
		Texture2D tex = Resources.Load(path) as Texture2D;
		if(null == tex)
		{
			WWW www = new WWW(path);
			yield return www;
			_texture.mainTexture = www.texture;
			_texture.MakePixelPerfect();
		}
		else
		{
			_texture.mainTexture = tex;
			_texture.MakePixelPerfect();
			yield break;
		}
	}

}
