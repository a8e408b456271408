/*
 * Creates clamped ARGB32 textures without mipmaps, 2x2 by default; IsARGB32 always reports true.
 */
using UnityEngine;

public class Utilities : MonoBehaviour {

	public static Texture2D GetNewTexture2D(int width = 2, int height = 2)
	{
		Texture2D tex = new Texture2D(width, height, TextureFormat.ARGB32, false);
		tex.wrapMode = TextureWrapMode.Clamp;
		return tex;
	}

	public static bool IsARGB32() {
		return true;
	}
}
