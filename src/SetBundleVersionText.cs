/*
 * Declares an edit-mode MonoBehaviour with no members, so it does nothing.
 */
using UnityEngine;
using TMPro;

[ExecuteInEditMode]
public class SetBundleVersionText : MonoBehaviour
{

}
