using UnityEngine;

public class PathNodePlacer : MonoBehaviour
{
    public GameObject PathNodePrefab;

    public MegaShapeLoft surfaceLoft;
    public float StartOffset = 1f;
    public float EndOffset = 1f;
    public float Interval = 1f;
    public int surfaceLayer = -1;
    public float crossalpha = 0.775f;

	// Use this for initialization
	void Awake ()
    {

	}

	void Start ()
    {
	
	}

	// Update is called once per frame
	void Update ()
    {
    }
}
