using UnityEngine;

/// <summary>
/// Full-size view of one gallery item, shown in a slide made from the prefab the gallery passes
/// in. The gallery switches this object on before Init; back removes the slide and switches it off.
/// </summary>
public class SlideViewer : MonoBehaviour
{
	public UIButton backButton;

	private GameObject _slidePrefab;
	private GameObject _slide;

	/// <summary>
	/// Only the prefab is kept: the viewer shows one item at a time, so the albums and the flag
	/// (true from the photo and bio gallery, false from the toy gallery) change nothing.
	/// </summary>
	public void Init(GameObject slidePrefab, Data.Album[] albums, bool fromGallery)
	{
		_slidePrefab = slidePrefab;
		EventDelegate.Add(backButton.onClick, OnBackClicked);
	}

	/// <summary>
	/// Replaces the slide on show with one for this item.
	/// </summary>
	public void ShowSlide(Data.Item item)
	{
		RemoveSlide();
		_slide = NGUITools.AddChild(gameObject, _slidePrefab);
		_slide.GetComponent<SlideablePhoto>().Init(item);
	}

	public bool IsActive()
	{
		return gameObject.activeSelf;
	}

	public void OnBackClicked()
	{
		RemoveSlide();
		gameObject.SetActive(false);
	}

	private void RemoveSlide()
	{
		if (_slide != null)
		{
			Destroy(_slide);
			_slide = null;
		}
	}
}
