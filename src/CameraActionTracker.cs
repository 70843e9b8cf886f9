/*
 * Tracks a smoothed cylinder around the hostiles and a focus point for the camera. Each Process
 * call gathers hostile positions and their height range and adds either the player or the camera
 * manager's look-towards position. It fits a horizontal bounding circle and sets height from the Y
 * range. Those bounds are eased toward the new values, then blended toward a small circle above
 * the focus point when airborne or moving quickly. GetTarget, GetRadius and GetHalfHeight expose
 * the result, and Reset makes the next Process snap instead of easing.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraActionTracker {

    private float m_fYMin;
    private float m_fYMax;
    private float m_fHalfHeight;
    /// <summary>
    /// Packs a cylinder as x and z centre, y mid height and w horizontal radius; the same layout is
    /// used by m_vCurrentBounds and ComputeBoundingCircle.
    /// </summary>
    private Vector4 m_vBounds = Vector3.zero;
    private Vector4 m_vCurrentBounds = Vector3.zero;
    private bool m_bInitialised;
    /// <summary>
    /// Blend weight toward the spline bounds, kept in 0..1; starting at 1 means tracking begins
    /// fully on the spline bounds.
    /// </summary>
    private float m_fBlendToSpline = 1.0f;
    private List<Vector3> m_Points = new List<Vector3>();
    private bool m_bIncludePlayer;

    public CameraActionTracker() {
    }

    public void Process(float fTimeStep) {
        m_Points.Clear();
        m_Points.Clear();
        AttackableObjectManager.GetHostileObjectPositions(m_Points, out m_fYMin, out m_fYMax);
        // True only when the reported hostile Y range is nonzero.
        bool bGrounded = m_fYMax > m_fYMin;

        Vector3 vPlayerPos = Vector3.zero;
        if (m_bIncludePlayer) {
            vPlayerPos = Game.GetInstance().GetPlayer().GetPosition();
        } else {
            vPlayerPos = Game.GetInstance().GetCameraManager().GetLookTowardsPos();
        }
        m_Points.Add(vPlayerPos);

        if (vPlayerPos.y > m_fYMax) {
            m_fYMax = vPlayerPos.y;
        }
        if (vPlayerPos.y < m_fYMin) {
            m_fYMin = vPlayerPos.y;
        }

        DrawCircle(vPlayerPos, 1.0f);
        DrawCircle(vPlayerPos, 0.7f);

        // Spline bounds sit 8 units above the focus point with a radius of 2.
        Vector4 vSplineBounds = new Vector4(vPlayerPos.x, vPlayerPos.y + 8.0f, vPlayerPos.z, 2.0f);

        Vector4 vBounds = ComputeBoundingCircle(m_Points);
        // Height comes from the Y range rather than the circle fit, e.g. Y from 0 to 6 gives a
        // centre of 3 and a half height of 3.
        vBounds.y = 0.5f * (m_fYMax + m_fYMin) + 0.0f;
        float fHalfHeight = 0.5f * (m_fYMax - m_fYMin);

        // Radius is floored at 4 so a single point or a tight cluster still gets a usable frame.
        if (vBounds.w < 4.0f) {
            vBounds.w = 4.0f;
        }

        if (m_bInitialised) {
            // Eases quickly (2 per second) when not grounded and slowly (0.5 per second)
            // otherwise; this uses Time.deltaTime, not fTimeStep.
            float fTLerp = Time.deltaTime * (!bGrounded ? 2.0f : 0.5f);
            m_vBounds = Vector4.Lerp(m_vBounds, vBounds, fTLerp);
            m_fHalfHeight = Mathf.Lerp(m_fHalfHeight, fHalfHeight, fTLerp);
        } else {
            m_vBounds = vBounds;
            m_fHalfHeight = fHalfHeight;
            m_bInitialised = true;
        }

        if (!bGrounded || Game.GetInstance().GetPlayer().IsMovingQuickly()) {
            // Moving toward the spline bounds takes about 1.5 seconds from 0 to 1, while returning
            // takes about 3 seconds.
            m_fBlendToSpline = Mathf.Min(1.0f, m_fBlendToSpline + fTimeStep * 0.667f);
        } else {
            m_fBlendToSpline = Mathf.Max(0.0f, m_fBlendToSpline - fTimeStep * 0.333f);
        }
        if (m_fBlendToSpline > 0.0f) {
            // SmoothStep eases the blend in and out, so the bounds drift slowly near either end.
            m_vCurrentBounds = Vector4.Lerp(m_vBounds, vSplineBounds, Mathf.SmoothStep(0.0f, 1.0f, m_fBlendToSpline));
        } else {
            m_vCurrentBounds = m_vBounds;
        }

        DrawCircle(new Vector3(m_vCurrentBounds.x, m_vCurrentBounds.y + m_fHalfHeight, m_vCurrentBounds.z), m_vCurrentBounds.w);
        DrawCircle(new Vector3(m_vCurrentBounds.x, m_vCurrentBounds.y, m_vCurrentBounds.z), m_vCurrentBounds.w);
        DrawCircle(new Vector3(m_vCurrentBounds.x, m_vCurrentBounds.y - m_fHalfHeight, m_vCurrentBounds.z), m_vCurrentBounds.w);
    }

    public void SetIncludePlayer(bool bInclude) {
        m_bIncludePlayer = bInclude;
    }

    public Vector3 GetTarget() {
        return new Vector3(m_vCurrentBounds.x, m_vCurrentBounds.y, m_vCurrentBounds.z);
    }

    public float GetRadius() {
        return m_vCurrentBounds.w;
    }

    public float GetHalfHeight() {
        return m_fHalfHeight;
    }

    /// <summary>
    /// The next Process copies the new bounds directly instead of easing from stale ones.
    /// </summary>
    public void Reset() {
        m_bInitialised = false;
    }

    private void DrawCircle(Vector3 vPos, float fR) {
        Vector3 vPrev = Vector3.zero;
        for (int i = 0; i <= 32; i++) {
            float fAngle = (i / 16.0f) * Mathf.PI;
            Vector3 vPoint = vPos;
            vPoint.x = vPoint.x + Mathf.Sin(fAngle) * fR;
            vPoint.z = vPoint.z + Mathf.Cos(fAngle) * fR;
            if (i > 0) {
                Debug.DrawLine(vPoint, vPrev, Color.red);
            }
            vPrev = vPoint;
        }
    }

    /// <summary>
    /// Fits an approximate enclosing circle in the XZ plane, ignoring Y, and returns centre x and z
    /// with the radius in w and y set to 0; an empty list gives all zeros.
    /// </summary>
    public static Vector4 ComputeBoundingCircle(IList<Vector3> points) {
        if (points.Count == 0)
            return Vector4.zero;

        const float epsilon = 0.0001f;

        float delta = epsilon;

        Vector3 center = points[0];
        center.y = 0;

        // Two passes of a growth update that moves the centre toward any point outside the radius.
        // For points at x=0 and x=10, the second point gives dp of 100000, so the radius becomes
        // about 5 and the centre about x=5, which already covers both.
        for (int kp = 0; kp < 2; kp++)
            for (int i = 0; i < points.Count; i++) {
                Vector3 point = points[i];
                point.y = 0; // Set y to zero
                float dist = (point - center).magnitude;
                if (dist > delta) {
                    float dp = dist / delta;
                    float dp2 = dp * dp;
                    // Grows the radius by the mean of dp and 1/dp, so a distant point roughly
                    // halves the gap between the old radius and its distance.
                    delta = 0.5f * (dp + 1f / dp) * delta;
                    center = 0.5f * ((1 + 1 / dp2) * center + (1 - 1 / dp2) * point);
                }
            }

        // Final cover pass: a point still outside grows the radius to the mean of the old radius
        // and its distance, and shifts the centre toward it. For example, centre 0, radius 5 and a
        // point at 15 give radius 10 and centre 5.
        for (int i = 0; i < points.Count; i++) {
            Vector3 point = points[i];
            point.y = 0; // Set y to zero
            float dist = (point - center).magnitude;
            if (dist > delta) {
                delta = (delta + dist) / 2f;
                center += (dist - delta) / dist * (point - center);
            }
        }

        Vector4 circle = new Vector4(center.x, 0.0f, center.z, delta);

        return circle;
    }
} // End of class
