using UnityEngine;

/// <summary>
/// The black overlay that covers the scene while it starts up.
/// </summary>
public class BlackTransition : MonoBehaviour
{
	private static BlackTransition _instance;

	void Awake()
	{
		_instance = this;
	}

	/// <summary>
	/// Hides the overlay.
	/// </summary>
	public static void Disable()
	{
		if (_instance != null)
		{
			_instance.gameObject.SetActive(false);
		}
	}
}
