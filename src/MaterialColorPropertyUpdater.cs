/*
 * On Awake, reads the colour property named by PropertyName from this renderer's material and
 * records it as InitialColor; setting PropertyColor writes the colour back to the material.
 */
using UnityEngine;

public class MaterialColorPropertyUpdater : MonoBehaviour
{
    public string PropertyName;
	
    Color mPropertyColor;
    public Color PropertyColor {
        get
        {
            return mPropertyColor;
        }
        set
        {
            mPropertyColor = value;
            GetComponent<Renderer>().material.SetColor(mCachedPropertyID, mPropertyColor);
        }
    }

    public Color InitialColor { get; protected set; }

    private int mCachedPropertyID;

    void Awake()
    {
        mCachedPropertyID = Shader.PropertyToID(PropertyName);

        InitialColor = PropertyColor = GetComponent<Renderer>().material.GetColor(mCachedPropertyID);
    }
}
