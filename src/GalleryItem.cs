/*
 * Shows one gallery tile for a data item. Init stores the item, resizes the tile to a given width,
 * sets the title and hooks up the press highlight. LoadImage fetches a thumbnail from bundled
 * Resources, from a cached PNG in persistent storage, or through an ImageLoader download. Both
 * entry points start coroutines that wait until Start has set IsReady, because they rely on the
 * widget and Size read there. Each texture is centre-cropped to the tile's aspect ratio before
 * display, and ImageLoaded turns true when a thumbnail is shown or none is available.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;

public class GalleryItem : MonoBehaviour
{
	public bool IsReady { get; private set; }
    public bool ImageLoaded { get; private set; }
    public Vector2 Size { get; private set; }
	
    public Data.Item Item { get; private set; }
    public int Id { get; private set; }

	public GameObject imageHolder;
	public UISprite cornerLeft;
	public UISprite cornerRight;
	public UISprite outline;
	public UISprite highLight;
    public UISprite playIcon;
	public UISprite titleBar;
	public UILabel titleLabel;	
	
	private UIWidget _widget;
    
	private UITexture _texture;
    public GameObject _loader;
	
	/// <summary>
	/// Shared by every instance: Start hands out its value as Id and then increments it, so Ids
	/// start at 0 and follow the order in which tiles start.
	/// </summary>
	private static int itemCount = 0;
	
	private void Start()
	{
		Id = itemCount;
        itemCount++;
	    _widget = gameObject.GetComponent<UIWidget>();
        Size = _widget.localSize;
        ImageLoaded = false;
        // Set last, so the waiting coroutines only go on once _widget and Size exist.
        IsReady = true;
	}
	
    public void Init(Data.Item item, int width, bool hideTitle = false)
    {
        Item = item;
		StartCoroutine(Init(width, hideTitle));
    }
    
    private IEnumerator Init(int width, bool hideTitle)
    {
        // Init may be called right after instantiation, before Start has run, and SetWidth reads
        // _widget, so it has to wait.
        while(!IsReady)
            yield return null;
        
        SetWidth(width);
		highLight.gameObject.SetActive(false);
		playIcon.gameObject.SetActive(false);
		if(hideTitle || string.IsNullOrEmpty(Item.Title)){
            titleLabel.text = string.Empty;
            titleBar.gameObject.SetActive(false);
        }else{
			titleLabel.text = TextUtils.ProcessCharacters(Item.Title);
		}
	
		// This adds to the listener's press event, so calling Init twice on one tile registers
		// OnButtonPress twice.
		UIEventListener.Get(this.gameObject).onPress += OnButtonPress;
    }
    
    public void LoadImage()
    {
        StartCoroutine(LoadImageRoutine());        
    }
    
    private IEnumerator LoadImageRoutine()
    {
        while(!IsReady)
            yield return null;

        UITexture imageTexture = imageHolder.GetComponent<UITexture>();
        _texture = imageTexture;
        string imageName = "thumb_" + Item.Id;
        
        _loader.SetActive(true);
        
        Texture2D tex = null;
        
        string texturePath = string.Empty;
        
        // A missing Source counts as bundled Resources, with the thumb entry used as the resource
        // path.
        if (Item.Source == "resources" || string.IsNullOrEmpty(Item.Source))
        {
            // Resources
            texturePath = Item.Images["thumb"] as string;
            tex = (Texture2D)Resources.Load(texturePath, typeof(Texture2D));
            ProcessImage(tex);
            yield break;
        }
        
        // Persistent file check
        string localPath = string.Format("{0}/{1}/{2}.png", Application.persistentDataPath, "images", imageName);
        bool localFileExists = File.Exists(localPath);
        if (Item.Source == "local" && localFileExists)
        {
            byte[] bytes = File.ReadAllBytes(localPath);
            // The 2x2 size is only a starting size, because Texture2D.LoadImage resizes the
            // texture to the PNG's dimensions.
            tex = Utilities.GetNewTexture2D(2, 2);
            tex.LoadImage(bytes);
            ProcessImage(tex);
            yield break;
        }
        
        // A local item whose file is missing also falls through to the download.
        if (Item.Source == "server" || !localFileExists)
        {
            // Download from server
            if (Item.Images.ContainsKey("thumb") && !string.IsNullOrEmpty(Item.Images["thumb"] as string))
            {
                string thumbPath = Item.Images["thumb"] as string;
                // A fresh ImageLoader is added for each request, and HandleOnImageLoaded
                // unsubscribes from it and destroys it.
                ImageLoader loader = gameObject.AddComponent<ImageLoader>();
                loader.OnImageLoaded += HandleOnImageLoaded;
                loader.LoadImage(thumbPath, Item.Version, imageName);                
            }
            else
            {
                ImageLoaded = true;
            }
            yield break;
        }
    }

    void HandleOnImageLoaded(ImageLoader loader, Texture2D tex)
    {
        loader.OnImageLoaded -= HandleOnImageLoaded;
        Destroy(loader);
        // An image that neither the server nor the cache has leaves the tile empty; it still
        // counts as loaded, so the tiles after it load.
        if (tex == null)
        {
            _loader.SetActive(false);
            ImageLoaded = true;
            return;
        }
        ProcessImage(tex);
    }
    
    void ProcessImage(Texture2D tex)
    {
        // The crop keeps the full extent along one axis. For a 200x100 tile (aspect 2) and a
        // 300x300 texture (aspect 1), it keeps width 300 and height 150, with startY 75. For a
        // 400x100 texture (aspect 4), it keeps height 100 and width 200, with startX 100.
        float tileAspect = Size.x / Size.y;
        float textureAspect = (float)tex.width / (float)tex.height;
        float width;
        float height;
        int startX;
        int startY;
        if(textureAspect > tileAspect)
        {
            height = tex.height;
            width = tex.height * Size.x/Size.y;
            startX = Mathf.RoundToInt((tex.width - width)*0.5f);
            startY = 0;
        }
        else
        {
            width = tex.width;
            height = tex.width * Size.y/Size.x;
            startX = 0;
            startY = Mathf.RoundToInt((tex.height - height)*0.5f);
        }
        // GetPixels needs a readable texture. The cropped block is copied into a new texture of
        // exactly width by height, and Apply uploads it.
        Color[] croppedTexture = tex.GetPixels( startX, startY, (int)width, (int)height);
        Texture2D newTexture = Utilities.GetNewTexture2D((int)width, (int)height);
        newTexture.SetPixels(croppedTexture);
        newTexture.Apply();

		_texture.ResetAnchors();
		_texture.mainTexture = newTexture;
        _loader.SetActive(false);
        ImageLoaded = true;
    }
    
    
    private void SetWidth(int width)
    {
        // Size is updated here so that ProcessImage crops to the new width rather than the width
        // from the prefab.
        Size = new Vector2(width, Size.y);
        gameObject.GetComponent<UIWidget>().width = width;
        outline.width = width;
        highLight.width = width;

        float halfWidth = width * 0.5f;

        // Title Bar
        // Position
        Vector3 newTitleBarPos = titleBar.transform.localPosition;
        newTitleBarPos.x = -halfWidth;
        titleBar.transform.localPosition = newTitleBarPos;
        titleBar.width = width;

        // Title Label
        // Positition
        int titlePadding = 5;
        Vector3 newLabelPos = titleLabel.transform.localPosition;
        newLabelPos.x = -halfWidth + titlePadding;
        titleLabel.transform.localPosition = newLabelPos;
        // Text
        titleLabel.width = (width - (titlePadding * 2));

        // Corners
        Vector3 cornerLeftPos = cornerLeft.transform.localPosition;
        cornerLeftPos.x = -halfWidth;
        // The corners sit on the bottom edge, half the widget's height below the centre, and at
        // the new left and right edges.
        cornerLeftPos.y = -_widget.height * 0.5f;
        cornerLeft.transform.localPosition = cornerLeftPos;
        Vector3 cornerRightPos = cornerRight.transform.localPosition;
        cornerRightPos.x = halfWidth;
        cornerRightPos.y = -_widget.height * 0.5f;
        cornerRight.transform.localPosition = cornerRightPos;

        // Box Collider
        BoxCollider boxColl = gameObject.GetComponent<BoxCollider>();
        Vector3 boxCollSize = boxColl.size;
        boxCollSize.x = width;
        boxColl.size = boxCollSize;

    }
    
	public void OnButtonPress(GameObject go, bool state)
	{
		highLight.gameObject.SetActive(state);
		outline.gameObject.SetActive(!state);
		// The play icon shows only while a video tile is pressed.
		if(Item.Type == Data.Item.ItemType.Video){
			playIcon.gameObject.SetActive(state);
		}
	}
	
	private void OnDestroy()
	{
		// Textures created at runtime are not freed along with the object, so the cropped copy is
		// destroyed here together with the UITexture component.
		if(_texture != null && _texture.mainTexture != null)
		{
			Destroy(_texture.mainTexture);
			Destroy(_texture);
		}
	}
}
