/*
 * Pairs one gamepad control with an icon and a text label, toggling both together and letting
 * callers replace the text.
 */
using UnityEngine;

public class UIControlHelp : MonoBehaviour
{
    public eXboxControl Control;
    public GameObject IconObject;
    public TextMesh Label;

    public void SetVisible(bool visible)
    {
        IconObject.SetActive(visible);
        Label.gameObject.SetActive(visible);
    }

    public void SetControlText(string text)
    {
        Label.text = text;
    }
}
