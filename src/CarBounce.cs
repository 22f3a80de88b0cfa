/*
 * Bobs a car body up and down on a sine wave around its starting local height, with each car's
 * frequency slightly randomized so cars fall out of step.
 */
using UnityEngine;

public class CarBounce : MonoBehaviour
{
	public Transform CarBodyTransform;

	public float BounceAmplitude = 0.05f;
	public float BounceFrequency = 5;
	
	public float FrequencyRandomRangeFraction = 0.1f;
	
	float baseHeight;
	float mStartTime;
	float mRandomizedFrequency;
	
	private void Awake()
	{
		if(CarBodyTransform == null)
		{
			Destroy(this);
			return;
		}
		
		// With the defaults, frequency 5 varies by up to 10%, landing between 4.5 and 5.5.
		mRandomizedFrequency = BounceFrequency * (1 + Random.Range(-FrequencyRandomRangeFraction, FrequencyRandomRangeFraction));
	}
	
	// Use this for initialization
	void Start ()
	{
		mStartTime = SimTime.time;
		
		baseHeight = CarBodyTransform.localPosition.y;
	}
	
	// Update is called once per frame
	void Update ()
	{		
		Vector3 localPos = CarBodyTransform.localPosition;
		localPos.y = baseHeight + BounceAmplitude * Mathf.Sin((mStartTime - SimTime.time) * mRandomizedFrequency);
		CarBodyTransform.localPosition = localPos;
	}
}
