/*
 * Fills a mission select button with its reward, title and number, and sets its status sprite,
 * status label and clickability. It then loads the thumbnail through an added ImageLoader, either
 * from Resources or by URL. The loader component removes itself once the image arrives, and
 * OnDestroy releases the texture in the way it was loaded. Start widens the widget to the scaled
 * UI width.
 */
using UnityEngine;
using System.Collections;
using Data;
public class MissionSelectButtonController : MonoBehaviour {
	private const string LOCKED = "Missions.Locked";
	private const string UNLOCKED = "Missions.Unlocked";
	private const string COMPLETE = "Missions.Complete";
	#region Member Variables

	public UILabel _rewardLabel;
	public UILabel _missionNameLabel;
	public UILabel _missionNumberLabel;
	public UISprite _lockedSprite;
	public UISprite _unlockedSprite;
	public UISprite _completedSprite;
	public UILabel _lockedLabel;
	public UISprite _newIndicatorSprite;
	public UITexture _textureHolder;
	public GameObject _loader;

	private bool _isReady;
	#endregion

	#region Initialization

	public MissionData Data {
		get;
		private set;
	}
	
	private void Start() {
		_isReady = true;
		UIWidget widget = gameObject.GetComponent<UIWidget>();
		widget.width = MainSceneController.Instance.GetScaledUIWidth() ;
	}

	private void Update() {
	}

	public void Init(MissionData data, bool isAvailable, bool isNew) {
		Data = data;
		_rewardLabel.text = TextUtils.ProcessCharacters(Data.Reward);
		_missionNameLabel.text = TextUtils.ProcessCharacters(Data.Title);
		_missionNumberLabel.text = TextUtils.ProcessCharacters(Data.Title_2);

		_lockedSprite.gameObject.SetActive(false);
		_unlockedSprite.gameObject.SetActive(false);
		_completedSprite.gameObject.SetActive(false);

		UIButton button = gameObject.GetComponent<UIButton>();

		// Completion outranks availability. A locked mission disables the button and hides the new
		// marker whatever isNew says.
		if(DataManager.User.isMissionComplete(data.Id))
		{
			_completedSprite.gameObject.SetActive(true);
			_lockedLabel.text = Localization.Localize(COMPLETE);
			button.isEnabled = true;
		}
		else if(isAvailable)
		{
			_unlockedSprite.gameObject.SetActive(true);
			_lockedLabel.text = Localization.Localize(UNLOCKED);
			button.isEnabled = true;
		}
		else
		{
			_lockedSprite.gameObject.SetActive(true);
			_lockedLabel.text = Localization.Localize(LOCKED);
			button.isEnabled = false;
			isNew = false;
		}

		_newIndicatorSprite.gameObject.SetActive(isNew);

		// The loading indicator stays visible until HandleOnImageLoaded replaces it with the
		// texture.
		_loader.SetActive(true);
		// For "resources", Images["thumb"] is a Resources path. Otherwise it is a URL, loaded with
		// the mission version and a per-mission "thumb_" name.
		if(Data.Datasource == "resources") {
			ImageLoader imageLoader = gameObject.AddComponent<ImageLoader>();
			imageLoader.OnImageLoaded += HandleOnImageLoaded;
			string subpath = Data.Images["thumb"] as string;
			imageLoader.LoadResource(subpath);
		} else {
			ImageLoader imageLoader = gameObject.AddComponent<ImageLoader>();
			imageLoader.OnImageLoaded += HandleOnImageLoaded;
			string url = Data.Images["thumb"] as string;
			imageLoader.LoadImage(url, Data.Version, "thumb_" + Data.Id);
		}
	}
	
	/// <summary>
	/// Resources assets are unloaded while downloaded textures are destroyed. Failures are logged,
	/// such as a null Data when Init never ran.
	/// </summary>
	private void OnDestroy() {
		try {
			if(Data.Datasource == "resources") {
				Resources.UnloadAsset(_textureHolder.mainTexture);
			} else {
				Destroy(_textureHolder.mainTexture);
			}
		} catch(System.Exception ex) {
			Debug.LogWarning("Can't destroy mission button: " + ex);
		}
	}
	
	private IEnumerator Init(bool isAvailable, bool isNew) {
		
		while(!_isReady) {
			yield return null;
		}
	}
	
	/// <summary>
	/// The handler is removed and the loader component destroyed, so each Init call loads one
	/// image.
	/// </summary>
	private void HandleOnImageLoaded(ImageLoader loader, Texture2D tex) {
		loader.OnImageLoaded -= HandleOnImageLoaded;
		Destroy(loader);
		_textureHolder.mainTexture = tex;
		
		_loader.SetActive(false);
	}
	#endregion
}
