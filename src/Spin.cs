/*
 * Rotates by rotationsPerSecond turns per second on each axis, through the rigidbody in
 * FixedUpdate when there is one and through the transform in Update otherwise.
 */
using UnityEngine;

/// <summary>
/// Continuous spin behaviour, applied through the rigidbody when there is one.
/// </summary>

[AddComponentMenu("NGUI/Examples/Spin")]
public class Spin : MonoBehaviour
{
	public Vector3 rotationsPerSecond = new Vector3(0f, 0.1f, 0f);

	Rigidbody mRb;
	Transform mTrans;

	void Start ()
	{
		mTrans = transform;
		mRb = rigidbody;
	}

	void Update ()
	{
		if (mRb == null)
		{
			ApplyDelta(Time.deltaTime);
		}
	}

	void FixedUpdate ()
	{
		if (mRb != null)
		{
			ApplyDelta(Time.deltaTime);
		}
	}

	public void ApplyDelta (float delta)
	{
		// Turns become degrees, so 0.1 turns per second over 0.5 seconds gives 18 degrees.
		delta *= 360f;

		Quaternion q = Quaternion.Euler(rotationsPerSecond * delta);

		if (mRb == null) mTrans.rotation = mTrans.rotation * q;
		else mRb.MoveRotation(mRb.rotation * q);
	}
}
