/*
 * Computes a camera aim direction that frames every hostile plus the player. Process reads the
 * hostile list and the player from global game state. It widens a horizontal left/right pair of
 * directions to cover each object's radius. It tracks the lowest base and highest top elevation,
 * then tilts the pair to the mid elevation and averages them. Callers read the result through
 * GetTargetDir and GetNumActiveHostiles after each Process call.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraActionFrustum {

    /// <summary>
    /// Reused scratch list, cleared and refilled on every Process call.
    /// </summary>
    private List<AttackableObject> m_Objs = new List<AttackableObject>();
    private Vector3 m_vTargetDir;
    private int m_iNumActiveHostiles;

    public CameraActionFrustum() {
    }

    public void Process(Vector3 vCamPos, Vector3 vInitialDir, float fTimeStep) {
        Plane pForward = new Plane(vInitialDir, vCamPos);

        m_Objs.Clear();
        AttackableObjectManager.GetHostileObjects(m_Objs);
        // Counted before the player is appended, so the count covers hostiles only.
        m_iNumActiveHostiles = m_Objs.Count;

        m_Objs.Add(Game.GetInstance().GetPlayer());

        Vector3 vToPlayer = Game.GetInstance().GetPlayer().GetPosition() - vCamPos;
        // The passed-in direction is replaced here, so the horizontal spread and both elevation
        // bounds start from the direction toward the player.
        vInitialDir = vToPlayer.normalized; // Default direction
        Vector3 vFlatDir = vInitialDir;
        vFlatDir.y = 0.0f;
        Vector3 vLeftDir = vFlatDir;
        Vector3 vRightDir = vFlatDir;
        Vector3 vUpDir = vFlatDir;
        Vector3 vDownDir = vFlatDir;

        // Both vertical bounds start at the player direction's elevation, so they only move
        // outward from it.
        float fUpAngle = Mathf.Asin(vInitialDir.y);
        float fDownAngle = Mathf.Asin(vInitialDir.y);

        foreach (AttackableObject attackable in m_Objs) {
            Vector3 vPos = attackable.transform.position;
            Vector3 vToObj = vPos - vCamPos;
            // Horizontal unit vector perpendicular to the camera-to-object line; stepping
            // ApproxRadius along it either way gives the object's left and right silhouette edges.
            Vector3 vRadPerp = new Vector3(-vToObj.z, 0, vToObj.x).normalized;

            Vector3 vLeftEdge = vToObj - vRadPerp * attackable.ApproxRadius;
            Vector3 vRightEdge = vToObj + vRadPerp * attackable.ApproxRadius;
            vLeftEdge.y = vRightEdge.y = 0f;

            // The expression is the Y component of the cross product of the current right
            // direction and the edge; a negative sign means the edge lies past it, so the right
            // bound widens to that edge. The left test below mirrors this with a positive sign.
            if (vRightDir.x * -vRightEdge.z + vRightDir.z * vRightEdge.x < 0f) {
                vRightDir = vRightEdge.normalized;
            }

            if (vLeftDir.x * -vLeftEdge.z + vLeftDir.z * vLeftEdge.x > 0f) {
                vLeftDir = vLeftEdge.normalized;
            }

            Vector3 vTempTarget = vToObj;
            // Elevation of the object's base as an angle in radians; the top is measured below by
            // adding ApproxHeight.
            float fElevation = Mathf.Asin(vTempTarget.y / vTempTarget.magnitude);
            if (fElevation < fDownAngle) {
                fDownAngle = fElevation;
            }

            vTempTarget = vToObj + new Vector3(0, attackable.ApproxHeight, 0);
            fElevation = Mathf.Asin(vTempTarget.y / vTempTarget.magnitude);
            if (fElevation > fUpAngle) {
                fUpAngle = fElevation;
            }
        }

        // Midpoint of the vertical range, e.g. bounds of 0.4 and -0.2 radians give 0.1.
        float fMaxVertAngle = (fUpAngle + fDownAngle) * 0.5f;
        Vector3 vDesiredDir = (0.5f * (vLeftDir + vRightDir)).normalized;
        // A unit horizontal vector plus tan(a) in Y points at elevation a, so this tilts both
        // bounds to the mid angle before averaging.
        vLeftDir.y = vLeftDir.y + Mathf.Tan(fMaxVertAngle);
        vRightDir.y = vRightDir.y + Mathf.Tan(fMaxVertAngle);

        m_vTargetDir = 0.5f * (vLeftDir + vRightDir);
        m_vTargetDir.Normalize();

        Debug.DrawLine(vCamPos, vCamPos + vRightDir * 50);
        Debug.DrawLine(vCamPos, vCamPos + vLeftDir * 50);
    }

    public Vector3 GetTargetDir() {
        return m_vTargetDir;
    }

    public int GetNumActiveHostiles() {
        return m_iNumActiveHostiles;
    }

    /// <summary>
    /// Draws a red 32-segment debug circle of radius fR in the XZ plane around vPos.
    /// </summary>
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
}
