/*
 * Loads a Texture2D for a named image and passes it to OnImageLoaded subscribers. LoadImage checks
 * the shared stored-image table from DataManager: if the stored version matches and the PNG exists
 * on disk, it reads the file; otherwise a coroutine downloads the image. A successful download is
 * re-encoded as PNG, written under persistentDataPath/images, and recorded by name with its
 * version and path, and then Save runs.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class ImageLoader : MonoBehaviour 
{
	public delegate void ImageLoadEvent(ImageLoader loader, Texture2D tex);
	public event ImageLoadEvent OnImageLoaded;

	public string LoadType {get; private set;}

	const string VERSION 	= "version";
	const string PATH		= "path";

	public const string Resource	= "resource";
	public const string Local 		= "local";
	public const string Server 		= "server";

	Hashtable storedImages;

	public void LoadImage(string path, string version, string name)
	{
		storedImages = DataManager.StoredImageData;

		string imagePath = MakeLocalPath(name);

		// A cache hit needs all three conditions: an entry for name, a stored version equal to the
		// requested one, and the file still on disk. For example, a stored "3" against a requested
		// "4" downloads again.
		if ( storedImages.ContainsKey(name) && ((( Hashtable )storedImages[name])[VERSION] as string).Equals(version) && File.Exists(imagePath) ) {
			LoadLocal(imagePath);
		} else {
			StartCoroutine(LoadFromServer(path, version, name));
		}
	}

	public void Save()
	{
		DataManager.Instance.SaveImageData();
	}

	private void LoadLocal(string localPath)
	{
		LoadType = Local;

		byte[] bytes = File.ReadAllBytes(localPath);
		Texture2D tex = Utilities.GetNewTexture2D(2, 2);
		// LoadImage resizes the 2x2 placeholder to the decoded image's dimensions.
		tex.LoadImage(bytes);

		if(OnImageLoaded != null)
		{
			OnImageLoaded(this, tex);
		}
	}

	public void LoadResource(string resourcePath)
	{
		LoadType = Server;

		Texture2D tex = Utilities.GetNewTexture2D(2, 2);
		tex = (Texture2D)Resources.Load( resourcePath, typeof(Texture2D) );

		if(OnImageLoaded != null)
		{
			OnImageLoaded(this, tex);
		}
	}

	public IEnumerator LoadFromServer(string path, string version, string name)
	{
		WWWForm form = new WWWForm();
		Hashtable headers = new Hashtable();

		WWW www;
		// For such paths the request is a POST that carries an authorization header and a "uat"
		// form field.
		if ( path.Contains(WWWHeaders.UAT_PASSWORD) ) {
			headers = WWWHeaders.AddAuthorizationHeader(form.headers, WWWHeaders.UAT_USERNAME, WWWHeaders.UAT_PASSWORD);
			form.AddField( "uat", "true" );
			www = new WWW( path, form.data, headers );
		} else {
			www = new WWW( path );
		}
		yield return www;
		
		if (!string.IsNullOrEmpty(www.error)) {
			Debug.Log("path: " + path);
			Debug.Log("error loading image. msg: " + www.error);
			
			// On a download error a stored entry whose file still exists is loaded, whatever its
			// version.
			if(storedImages.ContainsKey(name) && File.Exists(MakeLocalPath(name)))
			{
				LoadLocal(MakeLocalPath(name));
			}
			else 
			{
				Debug.LogWarning("Image not found on server or locally.  path: " + path);
			
				if(OnImageLoaded != null)
				{
					// Subscribers get null when neither the server nor the disk supplies the
					// image, so they must handle a null texture.
					OnImageLoaded(this, null);
				}
			}
			
			yield break;
		}
	
		LoadType = Server;
		
		Texture2D texture = Utilities.GetNewTexture2D(2, 2);
		www.LoadImageIntoTexture(texture);
		
		// Create images folder if it doesn't exists
		string dirPath = Application.persistentDataPath + "/images";
		if(!Directory.Exists(dirPath)) 
		{
			Directory.CreateDirectory(dirPath);
		}
	
		// Create local file
		string localPath = MakeLocalPath(name);
		byte[] bytes = texture.EncodeToPNG();
		File.WriteAllBytes(localPath, bytes);
		
		// Save result in dictionary for future use
		Hashtable table = new Hashtable();
		table.Add(VERSION, version);
		table.Add(PATH, localPath);
		
		// This replaces any earlier entry for name. storedImages refers to DataManager's table, so
		// Save sees the change.
		storedImages[name] = table;

		Save();
		
		// Return loaded Texture2D
		if(OnImageLoaded != null)
		{
			OnImageLoaded(this, texture);
		}
		
		texture = null;
	}

	private string MakeLocalPath(string name)
	{
		// For example, name "logo" gives persistentDataPath/images/logo.png, inside the folder
		// that LoadFromServer creates.
		return string.Format("{0}/{1}/{2}.png", Application.persistentDataPath, "images", name);
	}
}
