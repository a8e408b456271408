/*
 * Builds two scrolling A to Z letter columns, starts each one centered on a random letter, and
 * reads the centered letters each frame into two-letter initials. Start is a coroutine. It fills
 * and repositions both grids, then waits half a second before centering. It sets the ready flag
 * only after that frame ends, so Update reads the centered objects only from then on. After
 * another second it hooks up the next button. Clicking next dispatches the initials and the next
 * event once, then tracks the entered text.
 */
using System.Collections;
using UnityEngine;

public class EnterInitialsIntroController : IntroSection
{
	private const int LETTER_HEIGHT = -68;
	
	public UIScrollView leftScroller;
	public UIScrollView rightScroller;
	public UIButton nextButton;
	public GameObject letterPrefab;
	
	private UICenterOnChild _leftCenter;
	private UICenterOnChild _rightCenter;
	
	private string[] _letters = new string[]{ "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };
	private string _leftLetter = string.Empty;
	private string _rightLetter = string.Empty;
	
	/// <summary>
	/// These arrays are indexed like _letters, so element i holds the label for _letters[i] in each
	/// column.
	/// </summary>
	private GameObject[] leftLetterObjects;
	private GameObject[] rightLetterObjects;
	private bool _ready = false;
	
	private IEnumerator Start()
	{
		UIGrid leftGrid = leftScroller.gameObject.GetComponentInChildren<UIGrid>();
		UIGrid rightGrid = rightScroller.gameObject.GetComponentInChildren<UIGrid>();
		
		leftLetterObjects = new GameObject[_letters.Length];
		rightLetterObjects = new GameObject[_letters.Length];
		for(int i=0; i<_letters.Length; i++)
		{
			leftLetterObjects[i] = AddLetterToGrid(_letters[i], leftGrid);
			rightLetterObjects[i] = AddLetterToGrid(_letters[i], rightGrid);
		}
		
		// Reposition lays out the newly added children, so CenterOn has real positions to scroll
		// to.
		leftGrid.Reposition();
		rightGrid.Reposition();
		
		_leftCenter = leftScroller.gameObject.GetComponentInChildren<UICenterOnChild>();
		_rightCenter = rightScroller.gameObject.GetComponentInChildren<UICenterOnChild>();
		
		// Random.Range with ints excludes the upper bound, so this gives 0 to 25.
		int leftLetterStartPos = Random.Range(0, _letters.Length);
		int rightLetterStartPos = Random.Range(0, _letters.Length);
		
		GameObject leftObject = leftLetterObjects[leftLetterStartPos];
		GameObject rightObject = rightLetterObjects[rightLetterStartPos];

		yield return new WaitForSeconds(0.5f);

		_leftCenter.CenterOn(leftObject.transform);
		_rightCenter.CenterOn(rightObject.transform);

		// Waiting for the end of the frame lets the CenterOn calls take effect before Update
		// starts reading centeredObject.
		yield return new WaitForEndOfFrame();
		_ready = true;

		yield return new WaitForSeconds(1.0f);

		// Because the button is hooked up only after _ready is set, a click can never dispatch the
		// two empty initial letters.
		EventDelegate.Add(nextButton.onClick, OnNextClick);
	}
	
	private GameObject AddLetterToGrid(string letter, UIGrid grid)
	{
		GameObject newLetter = Instantiate(letterPrefab) as GameObject;
		
		// Setting transform.parent keeps the world placement by changing the local values. Saving
		// the local values and restoring them afterwards keeps the prefab's own local scale,
		// position and rotation under the grid.
		Vector3 origScale = newLetter.transform.localScale;
		Vector3 origPosition = newLetter.transform.localPosition;
		Quaternion origQuaternion = newLetter.transform.localRotation;
		
		newLetter.transform.parent = grid.transform;
		newLetter.transform.localScale = origScale;
		newLetter.transform.localPosition = origPosition;
		newLetter.transform.localRotation = origQuaternion;
		
		UILabel label = newLetter.GetComponent<UILabel>();
		label.text = letter;
		
		return newLetter;
	}

	private void Update()
	{
		if (!_ready)
			return;

		// The letters are overwritten every frame with whichever labels are centered, so the
		// initials follow any scrolling until next is clicked.
		_leftLetter = _leftCenter.centeredObject.GetComponent<UILabel>().text;
		_rightLetter = _rightCenter.centeredObject.GetComponent<UILabel>().text;
	}
	
	private void OnNextClick()
	{
		EventDelegate.Remove(nextButton.onClick, OnNextClick);
		
		// For example, a left letter "J" and a right letter "K" dispatch "JK".
		DispatchChangeEvent(string.Format("{0}{1}", _leftLetter, _rightLetter));
		DispatchNextEvent();

		string enteredText = _leftLetter + _rightLetter;
		TrackingUtilWrapper.trackInteraction(TrackingUtilWrapper.LINKID_CHOOSE_YOUR_LETTERS, TrackingUtilWrapper.PAGE_MISSION_1, enteredText, string.Empty);
	}
	
	public override void Show()
	{
		gameObject.SetActive(true);
	}
	
	public override void Hide()
	{
		gameObject.SetActive(false);
		DispatchHiddenEvent();
	}
}
