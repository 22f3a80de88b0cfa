/*
 * Holds a source renderer and lightmap index, tiling and offset values as serialized fields; Start
 * does nothing with them.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Renderer))]
public class ManuallySetLightmapSettings : MonoBehaviour
{
    public Renderer SourceRenderer;

    public int LightmapIndex;
    public float TilingX;
    public float TilingY;
    public float OffsetX = 0;
    public float OffsetY = 0;

	// Use this for initialization
	void Start()
    {    
  }
}
