/// <summary>
/// All behaviour comes from GalleryPageController; this only gives the page its own type.
/// </summary>
public class VideoGalleryPageController : GalleryPageController 
{
	// Use this for initialization
	private void Start () 
	{
	
	}
	
	
	// Update is called once per frame
	private void Update () 
	{
	
	}
}
