/*
 * Copies the two public colours onto the TextMeshPro face and outline every LateUpdate, so
 * anything that changes those fields shows on the text.
 */
using UnityEngine;
using TMPro;


[RequireComponent(typeof(TextMeshPro))]
public class HOTweenTMPro : MonoBehaviour
{
    public Color FaceColor;
    public Color OutlineColor;

    TextMeshPro mTextMeshProComponent;

    private void Awake()
    {
        mTextMeshProComponent = GetComponent<TextMeshPro>();
    }

    private void LateUpdate()
    {
        mTextMeshProComponent.faceColor = FaceColor;
        mTextMeshProComponent.outlineColor = OutlineColor;
    }

}
