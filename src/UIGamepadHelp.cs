/*
 * Collects every UIControlHelp under this object, including inactive ones, and hides them all on
 * Awake. Callers can then set text or visibility by control type.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGamepadHelp : MonoBehaviour
{
	List<UIControlHelp> mControlHelpList = new List<UIControlHelp> ();

	void Awake()
	{
		mControlHelpList.AddRange (gameObject.GetComponentsInChildren<UIControlHelp> (true));
		HideAll ();
	}

	public void HideAll()
	{
		foreach (UIControlHelp gamepadHelp in mControlHelpList)
		{
			gamepadHelp.SetVisible (false);
		}
	}

	public void SetControlHelp(eXboxControl type, string text)
	{
		// Here and in SetVisible only the first entry with a matching control is affected; a type
		// with no entry logs a warning and changes nothing.
		UIControlHelp controlHelp = mControlHelpList.Find (item => item.Control == type);

		if (controlHelp == null)
		{
			CLog.Warn ("no control specified for type {0}", type);
			return;
		}

		controlHelp.SetControlText (text);
	}

	public void SetVisible(eXboxControl type, bool visible)
	{
		for (int i = 0; i < mControlHelpList.Count; i++)
		{
			if (mControlHelpList [i].Control == type)
			{
				mControlHelpList [i].SetVisible (visible);
				return;
			}
		}

		CLog.Warn ("no control specified for type {0}", type);
	}
}
