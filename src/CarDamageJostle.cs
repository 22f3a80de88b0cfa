/*
 * Tilts a car body in response to hits with a damped spring. OnDamaged adds angular velocity and
 * picks a tilt axis, and FixedUpdate steps the spring until it settles, rebuilding the rotation
 * from the stored default on each step.
 */
using UnityEngine;

public class CarDamageJostle : MonoBehaviour
{
	public float JostleImpulseMultiplier = 2.0f;
	public float JostleSpringConstant = 20.0f;
	public float JostleSpringDamper = 0.5f;
	public float JostleFrontBackMultiplier = 0.5f;
	
	public Transform CarBodyTransform;
	
	Quaternion mDefaultLocalRotation;
	bool mJostling = false;
	float mJostleAmount;
	float mJostleVelocity;
	Vector3 mJostleAxis;
	
	private void Awake()
	{
		if(CarBodyTransform == null)
		{
			Destroy(this);
			return;
		}
		
		mDefaultLocalRotation = CarBodyTransform.localRotation;
	}
	
	private void OnEnable()
	{
		mJostling = false;
		mJostleVelocity = 0;
		mJostleAmount = 0;
		// Awake only schedules destruction when the body is missing, so this callback can still
		// run without one.
		if(CarBodyTransform != null)
		{
			CarBodyTransform.localRotation = mDefaultLocalRotation;
		}
	}
	
	// Update is called once per frame
	private void FixedUpdate ()
	{
		if(mJostling)
		{
			// apply jostle
			CarBodyTransform.localRotation = mDefaultLocalRotation;
			
			// simulate spring
			mJostleVelocity *= JostleSpringDamper; // damper effect
			mJostleVelocity += -mJostleAmount * JostleSpringConstant * SimTime.deltaFixedTime; // spring effect
			mJostleAmount += mJostleVelocity * SimTime.deltaFixedTime; // "position" effect
			
			// Stopping here leaves the body at its default rotation, which was restored above.
			if(Mathf.Abs(mJostleAmount) < 0.1f && Mathf.Abs(mJostleVelocity) < 0.1f)
			{
				mJostling = false; // done!
				return;
			}
			
			CarBodyTransform.Rotate(mJostleAxis, mJostleAmount, Space.Self);
		}
	}
	
	public void OnDamaged(Vector3 damageDirection, float strength)
	{
		if(strength <= 0)
			return;
		
		mJostling = true;

		// reduce jostle strength if hit is coming head-on or yonder
		float hitMul = Mathf.Lerp(JostleFrontBackMultiplier, 1f, 1f - Mathf.Abs(Vector3.Dot(damageDirection, transform.forward)));
		mJostleVelocity += strength * JostleImpulseMultiplier * hitMul;
		
		CalculateJostleAxis(damageDirection);
	}
	
	void CalculateJostleAxis(Vector3 damageDirection)
	{
		mJostleAxis = Vector3.Cross(Vector3.up, damageDirection);
	}
}
