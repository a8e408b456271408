using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One slide of the slide viewer: an item's full image, title and text.
/// </summary>
public class SlideablePhoto : MonoBehaviour
{
	public UITexture _texture;
	public UILabel _titleLabel;
	public UILabel _textLabel;

	/// <summary>
	/// Every texture a slide has loaded, kept until UnloadTextures, with whether it came from
	/// Resources.
	/// </summary>
	private static List<Texture2D> _downloaded = new List<Texture2D>();
	private static List<Texture2D> _resources = new List<Texture2D>();

	/// <summary>
	/// Items from "resources" take their image from Resources; the others load it through
	/// ImageLoader, which keeps a local copy under the name "full_" plus the item id.
	/// </summary>
	public void Init(Data.Item item)
	{
		_titleLabel.text = TextUtils.ProcessCharacters(item.Title);
		_textLabel.text = TextUtils.ProcessCharacters(item.Description);

		string path = item.Images["full"] as string;
		if (item.Source == Data.Item.RESOURCE)
		{
			Texture2D tex = Resources.Load(path, typeof(Texture2D)) as Texture2D;
			if (tex != null)
			{
				_resources.Add(tex);
				_texture.mainTexture = tex;
			}
		}
		else
		{
			ImageLoader loader = gameObject.AddComponent<ImageLoader>();
			loader.OnImageLoaded += HandleOnImageLoaded;
			loader.LoadImage(path, item.Version, "full_" + item.Id);
		}
	}

	private void HandleOnImageLoaded(ImageLoader loader, Texture2D tex)
	{
		loader.OnImageLoaded -= HandleOnImageLoaded;
		Destroy(loader);
		if (tex != null)
		{
			_downloaded.Add(tex);
			_texture.mainTexture = tex;
		}
	}

	/// <summary>
	/// Frees the textures slides have loaded so far.
	/// </summary>
	public static void UnloadTextures()
	{
		foreach (Texture2D tex in _downloaded)
		{
			Destroy(tex);
		}
		foreach (Texture2D tex in _resources)
		{
			Resources.UnloadAsset(tex);
		}
		_downloaded.Clear();
		_resources.Clear();
	}
}
