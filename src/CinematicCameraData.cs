/*
 * Describes a camera path as a circular arc in the object's local space and draws it in the editor
 * with an arrowhead at the end of travel.
 */
using UnityEngine;

public class CinematicCameraData : MonoBehaviour
{
    public enum ETarget
    {
        Player,
        Action,
        Fixed,
    }

    //	General Config
	public ETarget TargetType = ETarget.Player;
	public float FOV = 60.0f;
	public float Duration = 5.0f;
	public float PathRadius = 20.0f;
	public float PathLength = 10.0f;

	//	Fixed Position
	public Vector3 TargetPos = Vector3.zero;

	/// <summary>
	/// The arc has radius PathRadius and arc length PathLength, so it spans PathLength / PathRadius
	/// radians, passing through the local origin at fT 0.5, with the circle's centre at local (0,
	/// 0, PathRadius). Example: radius 20 and length 10 give 0.5 radians; fT 0 samples local (4.95,
	/// 0, 0.62) and fT 1 samples (-4.95, 0, 0.62).
	/// </summary>
	public Vector3 SampleAtPoint(float fT)
	{
		float fHalfCirc = Mathf.PI * PathRadius;
		float fCirc = fHalfCirc * 2.0f;

		float fAngle = (PathLength / fCirc) * Mathf.PI * 2.0f;
		float fHalfAng = fAngle * 0.5f;

		float fZeroOne = fT;

		float fAngleParser = (fAngle * fZeroOne) - (fHalfAng);

		Vector3 vPointAround = new Vector3(-Mathf.Sin(fAngleParser) * PathRadius,0.0f,PathRadius-(Mathf.Cos(fAngleParser) * PathRadius));

		vPointAround = this.transform.TransformPoint(vPointAround);

		return vPointAround;
	}

	public void OnDrawGizmos()
	{
		Gizmos.color = Color.magenta;
		Gizmos.matrix =  this.transform.localToWorldMatrix;
		Gizmos.DrawCube(Vector3.zero,new Vector3(1.0f,0.5f,0.5f));
		Gizmos.matrix = Matrix4x4.identity;

		Vector3 vLastPt = Vector3.zero;

		for (int i = 0; i <= 32; ++i)
		{
			Vector3 vPtHere = SampleAtPoint((float)i/32.0f);
			if (i > 0)
			{
				Gizmos.DrawLine(vLastPt,vPtHere);
			}
			vLastPt = vPtHere;
		}
		//draw the forward vector in
		float fArrowSize = 2.0f;
		Vector3 vEndPt = SampleAtPoint(1.0f);
		// Stepping back 2 × fArrowSize / |PathLength| in fT is 4 units along the arc. Raising and
		// then lowering that point by fArrowSize gives the two arrowhead lines.
		Vector3 vFinalPt = SampleAtPoint(1.0f-((2.0f*fArrowSize)/(Mathf.Abs(PathLength))));
		vFinalPt += this.transform.up*fArrowSize;
		Gizmos.DrawLine(vEndPt,vFinalPt);
		vFinalPt -= this.transform.up*fArrowSize*2.0f;
		Gizmos.DrawLine(vEndPt,vFinalPt);
	}
}
