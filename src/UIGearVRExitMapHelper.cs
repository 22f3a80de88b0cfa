/*
 * On a first back press, shows an exit message for MessageDuration seconds; a second press while
 * it is still up exits to the hub. Update hides the message once the timeout passes or any button
 * on the active input device is pressed.
 */
using UnityEngine;
using InControl;

/// <summary>
/// This is currently disabled... was just avoiding implementing another ex controller
/// </summary>
public class UIGearVRExitMapHelper : MonoBehaviour
{
	public GameObject VisualRoot;
	public float MessageDuration = 1.5f;


	private bool mShowingMessage;
	private float mMessageTimeout;

	void Awake()
	{
		VisualRoot.SetActive (false);
	}

	private bool OnBackPressed()
	{
		if (mShowingMessage)
		{
			CGame.Instance.ExitToHub ();
		}
		else
		{
			VisualRoot.SetActive (true);
			mMessageTimeout = Time.realtimeSinceStartup + MessageDuration;
			mShowingMessage = true;
		}

		return true;
	}

	void OnDestroy()
	{
	}

	void Update()
	{
		if (GvrController.AppButtonUp)
		{
			return;
		}

		if (mShowingMessage)
		{
			if (Time.realtimeSinceStartup >= mMessageTimeout || InputManager.ActiveDevice.AnyButton.WasPressed)
			{
				VisualRoot.SetActive (false);
				mShowingMessage = false;
			}
		}
	}
}
