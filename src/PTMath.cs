using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Stateless maths helpers; no method here changes its inputs.
/// </summary>
public class PTMath
{
	/// <summary>
	/// Calculate a very basic and fast bounding sphere.
	/// </summary>
	public static Vector4 ComputeBoundingSphere( IList<Vector3> points )
	{
		// An empty list returns a zero center and zero radius. Otherwise the radius is at least
		// 0.0001.
		if (points.Count == 0)
			return Vector4.zero;

		Vector3 currCenter = points[0];
		Vector3 currPoint;
		Vector3 difference;

		float currCenterDistance;
		float ratio;
		float radius = 0.0001f;
		float ratioSquared;

		// Two passes grow the sphere to enclose each point that lies outside it. The result is
		// approximate, not the minimal sphere.
		for (int iterate = 0; iterate < 2; iterate++)
		{
			for (int i = 0; i < points.Count; i++)
			{
				currPoint = points[i];
				difference = currPoint - currCenter;
				currCenterDistance = difference.magnitude;

				if (currCenterDistance > radius)
				{
					ratio = currCenterDistance/radius;
					ratioSquared = ratio*ratio;
					radius = 0.5f*(ratio + 1f/ratio)*radius;
					currCenter = 0.5f*((1f + 1f/ratioSquared)*currCenter + (1f - 1f/ratioSquared)*currPoint);
				}
			}
		}

		// we've iterated twice now, so our tries will be a little more accurate
		for (int i = 0; i < points.Count; i++)
		{
			currPoint = points[i];
			difference = currPoint - currCenter;
			currCenterDistance = difference.magnitude;

			if (currCenterDistance > radius)
			{
				// Grows the sphere just enough to take in the point while keeping the far side
				// fixed: radius 2 with a point at distance 4 gives radius 3, and the center moves
				// 1 toward the point.
				radius = (radius + currCenterDistance)/2;
				currCenter += ((currCenterDistance - radius)/currCenterDistance)*difference;
			}
		}

		Vector4 fullCircle = new Vector4(currCenter.x, currCenter.y, currCenter.z, radius);
		return fullCircle;
	}

    /// <summary>
    /// Signed angle between vectors in XZ plane (-180 to 180)
    /// </summary>
    public static float XZAngleBetweenVectors(Vector3 vA, Vector3 vB)
    {
        float fAngleA = Mathf.Atan2(vA.z, vA.x)*Mathf.Rad2Deg;
		float fAngleB = Mathf.Atan2(vB.z, vB.x)*Mathf.Rad2Deg;

		float fAngle = fAngleB - fAngleA;
		// One wrap is enough, because both atan2 results lie in -180..180, so their difference
		// lies in -360..360.
		if (fAngle > 180f)
			fAngle -= 360f;
		if (fAngle < -180f)
			fAngle += 360f;

		return fAngle;
    }

    /// <summary>
    /// Signed angle between vectors in ZY plane (-180 to 180)
    /// </summary>
    public static float ZYAngleBetweenVectors(Vector3 vA, Vector3 vB)
    {
        float fAngleA = Mathf.Atan2(vA.y, vA.z) * Mathf.Rad2Deg;
        float fAngleB = Mathf.Atan2(vB.y, vB.z) * Mathf.Rad2Deg;

		float fAngle = fAngleB - fAngleA;
		if (fAngle > 180f)
			fAngle -= 360f;
		if (fAngle < -180f)
			fAngle += 360f;

		return fAngle;
    }

    //like Mathf.Lerp, without clamping.
    public static float LerpUnclamped(float from, float to, float value)
    {
        return (1.0f - value) * from + value * to;
    }

    // a reverse lerp, given a value and a range, return the t 
    public static float UnLerp(float min, float max, float cur)
    {
        // min equal to max divides by zero and gives infinity or NaN. The result is not clamped.
        return (cur - min) / (max - min);
    }

    public static float EaseIn(float fIn)
    {
        float fClamped = Mathf.Clamp(fIn, 0f, 1f);
        return Mathf.Sin(fClamped * 0.5f * Mathf.PI);
    }

    public static float BounceIn(float fIn)
    {
        float fClamped = Mathf.Clamp(fIn, 0f, 1f);

        // Overshoot: the sine peaks at pi/2, so the output goes past 1 before settling at exactly
        // 1 when the input is 1.
        float endAngle = 2.042035f;
        float norm = Mathf.Sin(endAngle);

        float fOut = Mathf.Sin((fClamped * endAngle)) / norm;
        return fOut;
    }
    
	public static float SinStep(float fT)
	{
		float fAngle = Mathf.PI * fT;
		// Equivalent to (1 - cos(pi*t))/2, an S-curve from 0 at t=0 to 1 at t=1. The input is not
		// clamped.
		return (Mathf.Cos(fAngle - Mathf.PI) + 1f) * 0.5f;
	}   

	/// <summary>
	/// Return the horizontal FOV for a given vertical FOV and aspect ratio.
	/// </summary>
	/// <param name="fVerticalFOV">Vertical FOV in degrees.</param>
	/// <param name="fAspect">Screen aspect ratio.</param>
	public static float HorizFOVfromVertFOV(float fVerticalFOV, float fAspect)
	{
		float fVerticalRads = fVerticalFOV*Mathf.Deg2Rad;
		// Scales the tangent of the half angle by the aspect ratio: 60 degrees vertical at aspect
		// 16/9 gives about 91.5 degrees.
		float fHorizRads = 2f*Mathf.Atan(Mathf.Tan(fVerticalRads/2f)*fAspect);
		float fHorizDegs = Mathf.Rad2Deg*fHorizRads;

		return fHorizDegs;
	}

	/// <summary>
	/// Round floats to various nice looking ints.
	/// </summary>
	/// <returns>The to nice and friendly int.</returns>
	/// <param name="count">Count.</param>
	public static int RoundToNiceFriendlyInt(float count)
	{
		// make sure it is in nice numbers so numbers are exciting!
		int round = 0;
		// Coarser steps for larger values, e.g. 37 becomes 38, 123 becomes 125, and 1234 becomes
		// 1250.
		if(count < 10)
		{
			round = Mathf.RoundToInt(count);								
		}
		else if(count < 50)
		{
			round = Mathf.RoundToInt(count/2) * 2;								
		}
		else if(count < 200)
		{
			round = Mathf.RoundToInt(count/5) * 5;								
		}
		else if(count < 250)
		{
			round = Mathf.RoundToInt(count/10) * 10;								
		}
		else if(count < 5000)
		{
			round = Mathf.RoundToInt(count/50) * 50;									
		}
		else
		{
			round = Mathf.RoundToInt(count/250) * 250;									
		}

		return round;
	}
}
