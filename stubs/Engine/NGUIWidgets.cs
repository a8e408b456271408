// Stand-in for the NGUI toolkit's widgets: UIWidget, UILabel, UISprite, UITexture, plus UIRoot and
// UIAnchor. Nothing is drawn; widgets keep the sizes, texts and textures the game gives them.
using UnityEngine;

/// <summary>Base of every drawn element: a size in UI pixels.</summary>
public class UIWidget : MonoBehaviour
{
	private int _width = 100;
	private int _height = 100;

	public int width
	{
		get { return _width; }
		set { _width = value; }
	}

	public int height
	{
		get { return _height; }
		set { _height = value; }
	}

	public Vector2 localSize
	{
		get { return new Vector2(_width, _height); }
	}

	/// <summary>Sizes the widget to its content; plain widgets have none.</summary>
	public virtual void MakePixelPerfect()
	{
	}

	/// <summary>No anchors are kept, so there is nothing to reset.</summary>
	public void ResetAnchors()
	{
	}
}

public class UILabel : UIWidget
{
	private string _text = "";

	/// <summary>Never null: null is stored as the empty string, as NGUI does.</summary>
	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}

	public Font trueTypeFont { get; set; }

	public Material material { get; set; }
}

public class UISprite : UIWidget
{
}

public class UITexture : UIWidget
{
	public Texture mainTexture { get; set; }

	/// <summary>Takes the size of the texture, if it has one.</summary>
	public override void MakePixelPerfect()
	{
		Texture2D tex = mainTexture as Texture2D;
		if (tex != null)
		{
			width = tex.width;
			height = tex.height;
		}
	}
}

/// <summary>Root of the UI: the fixed height the UI is laid out for.</summary>
public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

/// <summary>Keeps an offset relative to the screen; the offset is only stored.</summary>
public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset = new Vector2(0f, 0f);
}
