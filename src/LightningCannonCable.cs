/*
 * Lays out a cable between two transforms every frame, in edit mode as well as in play. Six points
 * are placed along a straight line from the offset start to the offset target, and each is lowered
 * by a sine sag. One control transform is then moved onto each point and turned to follow the
 * cable.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LightningCannonCable : MonoBehaviour
{
    private Vector3[] m_points = new Vector3[k_numPoints];
    private const int k_numPoints = 6;

    public Transform m_firstPoint = null;

    public Transform[] m_controlPointsOnCurve = null;

    public Vector3 m_firstPointOffset;
    public Vector3 m_finalPointOffset;

    public Transform m_targetPoint = null;

    /// <summary>
    /// Fractions along the line for the six points, spaced more densely near the ends.
    /// </summary>
    private float[] m_lerpValues = new float[k_numPoints]
    {
        0.0f,
        0.15f,
        0.35f,
        0.65f,
        0.85f,
        1.0f
    };

    void Start()
    {
    }

    void LateUpdate()
    {
        if (m_firstPoint != null && m_targetPoint != null)
        {
            Vector3 firstPoint = m_firstPoint.position + m_firstPoint.TransformVector(m_firstPointOffset);
            // The final offset is subtracted in the target's space, while the first offset is
            // added in the start's space.
            Vector3 finalPoint = m_targetPoint.position - m_targetPoint.TransformVector(m_finalPointOffset);

            float curveAmount = 1.0f;

            for (int i = 0; i < k_numPoints; ++i)
            {
                float amount = m_lerpValues[i];
                m_points[i] = Vector3.Lerp(firstPoint, finalPoint, amount);
                // The sag is sin(fraction·π) times curveAmount: zero at both ends and 1 unit in
                // the middle; at 0.35 it is about 0.89.
                m_points[i].y -= Mathf.Sin(amount * Mathf.PI) * curveAmount;

                if (i > 0)
                {
                    Debug.DrawLine(m_points[i - 1], m_points[i], Color.red);
                }
            }

            for (int i = 0; i < k_numPoints; ++i)
            {
                // This loop needs at least six control transforms.
                m_controlPointsOnCurve[i].position = m_points[i];
                // Clamping makes the end points use a one-sided difference, so each control faces
                // along the local run of the cable.
                int prevPoint = Mathf.Clamp(i - 1, 0, k_numPoints - 1);
                int nextPoint = Mathf.Clamp(i + 1, 0, k_numPoints - 1);
                Vector3 lookForward = m_points[nextPoint] - m_points[prevPoint];
                m_controlPointsOnCurve[i].LookAt(m_points[i] + lookForward);
                // After facing along the cable, each control is turned -90° about its own up axis.
                m_controlPointsOnCurve[i].Rotate(Vector3.up, -90.0f, Space.Self);
            }

        }
    }
}
