/*
 * Fades a line-renderer beam over Duration seconds of real time from each enable, easing width and
 * colour from start to end values. It also sets the beam's far point from a per-upgrade length
 * table.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class RailgunTowerBeamFX : MonoBehaviour
{
	public float[] LengthsByUpgrade;
	
	public float Duration = 0.25f;
	public Color StartColor = Color.white;
	public Color EndColor = Color.yellow;
	public float StartWidth = 0.15f;
	public float EndWidth = 0.1f;
	
	LineRenderer mLineRenderer;
	float mStartTime;
	bool mRunning = true;
	
	void Awake()
	{
		mLineRenderer = GetComponentInChildren<LineRenderer>();
	}
	
	void OnEnable()
	{
		mStartTime = Time.realtimeSinceStartup;
		
		mRunning = true;
	}
	
	void Update ()
	{
		if(!mRunning)
			return;
		
		float x = (Time.realtimeSinceStartup - mStartTime) / Duration;
		
		// This is tested before clamping so that the last frame is drawn at the end values.
		bool finished = (x > 1);
		
		// clamp
		x = Mathf.Clamp01(x);
		
		// inverted quadratic
		x = 1-(1-x)*(1-x);
		
		// After easing, halfway through gives 0.75, so the width is 0.15 + 0.75·(0.1−0.15) =
		// 0.1125 with the defaults.
		float width = Mathf.Lerp(StartWidth, EndWidth, x);
		mLineRenderer.SetWidth(width, width);
		
		Color color = Color.Lerp(StartColor, EndColor, x);
		mLineRenderer.SetColors(color*2, color); // hack to simulate HDR
		
		if(finished)
		{
			mRunning = false;
		}
	}
	
	#region entitylink stuff
	private void SetUpgradeLevel(uint level)
	{
		if(LengthsByUpgrade.Length < level)
			return;
		
		mLineRenderer.SetPosition(1, Vector3.forward * LengthsByUpgrade[level-1]);
	}
	#endregion
}
