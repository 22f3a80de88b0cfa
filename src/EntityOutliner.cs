/*
 * Outlines an object by adding a slightly enlarged, initially hidden child copy of its mesh drawn
 * with an outline material, and pulses that material's colour while shown. SetOutlined toggles the
 * child, and OnEnable and OnDisable force it hidden. All outliners share one material instance and
 * property ID held in static fields.
 */
using UnityEngine;

/* EntityOutliner.cs
 * a component for cheaply outlining objects
 */
[RequireComponent(typeof(Renderer))]
public class EntityOutliner : MonoBehaviour
{
	public Material OutlineMaterial;
	
	public float ColorAnimationFrequency = 7f; // in Hz
	public float MinimumColorMultiplier = 0.6f;
	
	public int MinQualityLevel = 1;
	
	private bool mOutlineVisible = false;
	private GameObject mOutlineObject;
	
	private Color mBaseColor;
	
	private static int mOutlineColorPropertyID = -1;
	
	private static Material mSharedOutlineMaterialInstance;
	
	void Awake()
	{
		if(QualitySettings.GetQualityLevel() < MinQualityLevel)
		{
			enabled = false;
			return;
		}
		if(OutlineMaterial == null)
		{
			CLog.Warn("no outline material");
			enabled = false;
			return;
		}
		// Only the first outliner to wake copies its OutlineMaterial; later instances draw with
		// that same copy whatever material they reference.
		if(mSharedOutlineMaterialInstance == null)
		{
			mSharedOutlineMaterialInstance = Instantiate(OutlineMaterial);
		}
		
		if(mOutlineColorPropertyID < 0)
		{
			mOutlineColorPropertyID = Shader.PropertyToID("_OutlineColor");
		}
		
		// Read from the asset, not the shared copy, so the animation in Update does not compound
		// into the base colour.
		mBaseColor = OutlineMaterial.GetColor(mOutlineColorPropertyID);
		
		// create child to hold outlined mesh corresponding to our own
		{
			mOutlineObject = new GameObject("outline object");
			mOutlineObject.transform.parent = transform;
			mOutlineObject.transform.localPosition = Vector3.zero;
			mOutlineObject.transform.localScale = new Vector3(1.04f, 1.05f, 1.04f);
			mOutlineObject.transform.localRotation = Quaternion.identity;
			
			MeshFilter outlineFilter = (MeshFilter)mOutlineObject.AddComponent(typeof(MeshFilter));
			// Each failed check disables the component but leaves the child object in place.
			if(outlineFilter == null) { enabled = false; return; }
			
			MeshFilter myMeshFilter = GetComponent<MeshFilter>();
			if(myMeshFilter == null) { enabled = false; return; }
			
			Mesh mesh = myMeshFilter.sharedMesh;
			if(mesh == null) { enabled = false; return; }
			outlineFilter.sharedMesh = Instantiate(mesh);
			
			Renderer meshRenderer = (Renderer)mOutlineObject.AddComponent(GetComponent<Renderer>().GetType());
			meshRenderer.sharedMaterial = mSharedOutlineMaterialInstance;
			
			mOutlineObject.SetActive(false);
		}
	}
	
	private void OnEnable()
	{
		SetOutlined(false);
	}
	
	private void OnDisable()
	{
		SetOutlined(false);
	}
	
	public void SetOutlined(bool visible)
	{
		if(visible == mOutlineVisible)
			return;
		if(visible)
			ShowOutline();
		else
			HideOutline();
	}
	
	private void ShowOutline()
	{
		if(mOutlineObject != null)
			mOutlineObject.SetActive(true);
		
		mOutlineVisible = true;
	}
	
	private void HideOutline()
	{
		if(mOutlineObject != null)
			mOutlineObject.SetActive(false);
		
		mOutlineVisible = false;
	}
	
	void Update()
	{
		if(mOutlineVisible)
		{
			// The sine term maps to 0..1, so the multiplier swings between MinimumColorMultiplier
			// and 1: with 0.6, sin −1 gives 0.6 and sin 1 gives 1.0. Using real time keeps the
			// pulse steady when the time scale changes.
			float colorMultiplier = MinimumColorMultiplier + 0.5f * (1f - MinimumColorMultiplier)*(1f + Mathf.Sin(Time.realtimeSinceStartup * ColorAnimationFrequency));
			mSharedOutlineMaterialInstance.SetColor(mOutlineColorPropertyID, colorMultiplier * mBaseColor);
		}
	}
}
