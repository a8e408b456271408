// Stand-in for the Unity engine's assets: Texture/Texture2D with real pixels (PNG/JPG decoding by
// StbImageSharp, PNG encoding by StbImageWriteSharp), TextAsset, Material, Font and AudioClip.
using System;
using System.IO;
using System.Text;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public class Texture : Object
	{
		public int width { get; internal set; }
		public int height { get; internal set; }
	}

	public sealed class Texture2D : Texture
	{
		byte[] pixels;

		public TextureWrapMode wrapMode { get; set; }

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			pixels = new byte[width * height * 4];
		}

		/// <summary>Decodes a PNG or JPG and takes its size; false (texture unchanged) when it cannot.</summary>
		public bool LoadImage(byte[] data)
		{
			ImageResult image;
			try
			{
				image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			}
			catch (Exception)
			{
				return false;
			}
			width = image.Width;
			height = image.Height;
			pixels = Flip(image.Data);
			return true;
		}

		public byte[] EncodeToPNG()
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new ImageWriter().WritePng(Flip(pixels), width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}

		/// <summary>A block of pixels, row by row from the bottom (y = 0 is the bottom row, as in Unity).</summary>
		public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
		{
			Color[] colors = new Color[blockWidth * blockHeight];
			for (int j = 0; j < blockHeight; j++)
				for (int i = 0; i < blockWidth; i++)
				{
					int p = ((y + j) * width + x + i) * 4;
					colors[j * blockWidth + i] = new Color(pixels[p] / 255f, pixels[p + 1] / 255f, pixels[p + 2] / 255f, pixels[p + 3] / 255f);
				}
			return colors;
		}

		/// <summary>Sets every pixel (width * height colors, bottom row first).</summary>
		public void SetPixels(Color[] colors)
		{
			for (int i = 0; i < colors.Length && i < width * height; i++)
			{
				pixels[i * 4] = ToByte(colors[i].r);
				pixels[i * 4 + 1] = ToByte(colors[i].g);
				pixels[i * 4 + 2] = ToByte(colors[i].b);
				pixels[i * 4 + 3] = ToByte(colors[i].a);
			}
		}

		public void Apply()
		{
		}

		static byte ToByte(float f)
		{
			return (byte)Math.Round(Mathf.Clamp01(f) * 255f);
		}

		/// <summary>Swaps top-down rows (image files) and bottom-up rows (Unity).</summary>
		byte[] Flip(byte[] rows)
		{
			byte[] flipped = new byte[rows.Length];
			int stride = width * 4;
			for (int row = 0; row < height; row++)
				Array.Copy(rows, row * stride, flipped, (height - 1 - row) * stride, stride);
			return flipped;
		}
	}

	public enum TextureFormat
	{
		ARGB32 = 5
	}

	public enum TextureWrapMode
	{
		Clamp
	}

	public class TextAsset : Object
	{
		public byte[] bytes { get; }

		internal TextAsset(byte[] bytes)
		{
			this.bytes = bytes;
		}

		/// <summary>The bytes as UTF-8, without a byte order mark.</summary>
		public string text
		{
			get { return new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd(); }
		}
	}

	public class Material : Object
	{
	}

	public sealed class Font : Object
	{
		public Material material { get; set; }
	}

	public sealed class AudioClip : Object
	{
	}
}
