/*
 * Aims a two-node turret at the player and fires its NPCWeapon: YRotNode yaws, XRotNode pitches,
 * and Update writes both rotations from the current angles every frame. A state machine goes from
 * Idle to Tracking when enabled and eases towards the target, firing once when the weapon allows.
 * It then holds on target while the weapon is active, and returns to Idle or eases back to the
 * starting pose when disabled. Init must run (Awake calls it), and Enable sets the enabled flag.
 */
using UnityEngine;

//
// turret animation to face target and dispatch fire using weapon
//

public class Turret : MonoBehaviour 
{
	public GameObject YRotNode;
	public GameObject XRotNode;
	public GameObject LaunchPos;

	// customize the range of motion;
	public float XRotMin = 20.0f;
	public float XRotMax = 20.0f;
	public float YRotMin = -180.0f;
	public float YRotMax = 180.0f;
	public float TrackingRate;

	private NPCWeapon m_Weapon;
	private EState m_eState;
	private bool m_bInitialised;
	private bool m_bEnabled;
	private bool m_bUnconstrainedY;
	private float m_fCurrentXRot;
	private float m_fCurrentYRot;
	private float m_fSourceXRot;
	private float m_fSourceYRot;
	private float m_fTargetXRot;
	private float m_fTargetYRot;
	private float m_fInitialXRot;
	private float m_fInitialYRot;
	private float m_fTrackingTimer;
	private float m_TrackingRateScale;
	private AttackableObjectReference m_Target;
	private Vector3 m_vLocalTarget;
	private Vector3 m_vTarget;
	private Vector3 m_vTargetDir;
	private bool m_bHasFired;

	private enum EState
	{
		Idle,
		Tracking,
		Firing,
		Recentering
	}

	void Awake()
	{
		Init ();
	}

	public void Init()
	{
		AttackableObject parent = AttackableObject.FindParentAttackable(this.transform);

		m_Weapon = this.GetComponent <NPCWeapon>();
		m_Weapon.Init(parent);
		m_Target = null;
		m_vLocalTarget = Vector3.zero;

		// The starting pose is captured only on the first Init; later calls put the nodes back to
		// it. Angles above 180 become negative, e.g. 350 becomes -10.
		if (!m_bInitialised)
		{
			m_fInitialXRot = XRotNode.transform.localRotation.eulerAngles.x;
			m_fInitialYRot = YRotNode.transform.localRotation.eulerAngles.y;

			if (m_fInitialXRot > 180.0f)
			{
				m_fInitialXRot = -(360.0f - m_fInitialXRot);
			}

			if (m_fInitialYRot > 180.0f)
			{
				m_fInitialYRot = -(360.0f - m_fInitialYRot);
			}

			m_fCurrentXRot = m_fInitialXRot;
			m_fCurrentYRot = m_fInitialYRot;

			m_bInitialised = true;
		}
		else
		{
			m_fCurrentXRot = m_fInitialXRot;
			m_fCurrentYRot = m_fInitialYRot;

			XRotNode.transform.localRotation = Quaternion.Euler(new Vector3(m_fCurrentXRot, 0.0f, 0.0f));
			YRotNode.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, m_fCurrentYRot, 0.0f));
		}

		m_fSourceXRot = m_fTargetXRot = m_fInitialXRot;
		m_fSourceYRot = m_fTargetYRot = m_fInitialYRot;
		m_fTrackingTimer = 0.0f;
		m_eState = EState.Idle;
		m_bEnabled = false;
		// Yaw is free when the limits span at least 359 degrees, as the default -180..180 does.
		m_bUnconstrainedY = (YRotMax - YRotMin) >= 359.0f;
	}

	void Update()
	{
		switch (m_eState)
		{
			case EState.Idle:
			{
				if (m_bEnabled)
				{
					// The target is always the player; its local target point is read once per
					// movement.
					m_Target = Game.GetInstance().GetPlayer().Ref;
					if (m_Target.IsValid())
					{
						m_vLocalTarget = m_Target.Attackable.GetLocalTargetPoint();

						CalculateDesiredAngles(true);
						m_fTrackingTimer = 1.0f;
						m_eState = EState.Tracking;
						m_bHasFired = false;
						m_fSourceXRot = m_fCurrentXRot;
						m_fSourceYRot = m_fCurrentYRot;
					}
				}
			}
				break;
			case EState.Tracking:
			{
				CalculateDesiredAngles();
				// The timer falls from 1 to 0 at TrackingRate times the scale per second.
				// SmoothStep(1, 0, timer) turns that into an eased 0..1 blend from source to
				// target angles.
				m_fTrackingTimer = Mathf.Max(0.0f, m_fTrackingTimer - (Time.deltaTime * TrackingRate * m_TrackingRateScale));
				m_fCurrentXRot = Mathf.Lerp(m_fSourceXRot, m_fTargetXRot, Mathf.SmoothStep(1.0f, 0.0f, m_fTrackingTimer));
				m_fCurrentYRot = Mathf.Lerp(m_fSourceYRot, m_fTargetYRot, Mathf.SmoothStep(1.0f, 0.0f, m_fTrackingTimer));

				if (!m_bHasFired)
				{
					// Fires at most once per movement, once this ratio drops below 1 /
					// ThreatIndicatorSpeed and the weapon reports it can fire.
					float fNormalisedTrackingTimer = m_fTrackingTimer / (TrackingRate * m_TrackingRateScale);
					if (fNormalisedTrackingTimer < 1.0f / m_Weapon.ThreatIndicatorSpeed)
					{
						if (m_Target.IsValid() && m_Weapon.CanFire(m_Target, m_vLocalTarget))
						{
							m_Weapon.Fire();
                       		m_bHasFired = true;
						}
					}
				}

				if (m_fTrackingTimer <= 0.0f)
				{
					if (m_bHasFired)
					{
						m_eState = EState.Firing;
					}
					else
					{
						// Without a shot the turret returns to Idle and, if still enabled, starts
						// a new movement from where it stopped.
						m_eState = EState.Idle;
					}
				}
			}
				break;
			case EState.Firing:
			{
				CalculateDesiredAngles();
				// While the weapon is active, the angles snap to the target each frame instead of
				// easing.
				m_fCurrentXRot = m_fTargetXRot;
				m_fCurrentYRot = m_fTargetYRot;

				if (!m_Weapon.IsActive())
				{
					// A disable that arrived during tracking or firing is acted on here.
					if (!m_bEnabled)
					{
						BeginRecentering();
					}
					else
					{
						m_eState = EState.Idle;
					}
				}
			}
				break;
			case EState.Recentering:
		{
			m_fTrackingTimer = Mathf.Max(0.0f, m_fTrackingTimer - (Time.deltaTime * TrackingRate * m_TrackingRateScale));
			m_fCurrentXRot = Mathf.Lerp(m_fSourceXRot, m_fTargetXRot, Mathf.SmoothStep(1.0f, 0.0f, m_fTrackingTimer));
			m_fCurrentYRot = Mathf.Lerp(m_fSourceYRot, m_fTargetYRot, Mathf.SmoothStep(1.0f, 0.0f, m_fTrackingTimer));

			// Re-enabling cuts recentering short.
			if (m_fTrackingTimer <= 0.0f || m_bEnabled)
			{
				m_eState = EState.Idle;
			}
		}
				break;
		}

		XRotNode.transform.localRotation = Quaternion.Euler(new Vector3(m_fCurrentXRot, 0.0f, 0.0f));
		YRotNode.transform.localRotation = Quaternion.Euler(new Vector3(0.0f, m_fCurrentYRot, 0.0f));
	}

	private void BeginRecentering()
	{
		m_fSourceXRot = m_fCurrentXRot;
		m_fSourceYRot = m_fCurrentYRot;
		m_fTargetXRot = m_fInitialXRot;
		m_fTargetYRot = m_fInitialYRot;
		float fMaxRotDiff = Mathf.Max(Mathf.Abs(m_fTargetXRot - m_fSourceXRot), Mathf.Abs(m_fTargetYRot - m_fSourceYRot));
		// A largest swing of 45 degrees gives scale 1, 135 gives 0.5 and 0 gives 2, so bigger
		// swings take longer but not in proportion.
		m_TrackingRateScale = 90.0f / (fMaxRotDiff + 45.0f);
		m_eState = EState.Recentering;
		m_fTrackingTimer = 1.0f;
	}

	private void CalculateDesiredAngles(bool bNewMovement = false)
	{
		if (m_Target.IsValid())
		{
			// With no valid target the last world point is kept.
			m_vTarget = m_Target.Attackable.transform.TransformPoint(m_vLocalTarget);
		}

		//Y
		m_vTargetDir = (m_vTarget - transform.position).normalized;

		//don't mess up Y node
		Vector3 vLocalTargetDir = YRotNode.transform.parent.InverseTransformDirection(m_vTargetDir);

		// Measured in the Y node's parent space, so the node's own rotation does not feed back
		// into the result.
		float fTargetRot = PTMath.XZAngleBetweenVectors(vLocalTargetDir, Vector3.forward);

		if (m_bUnconstrainedY)
		{
			m_fTargetYRot = fTargetRot;

			//Check we take the shortest route to our desired rotation by checking the two opposite extremes
			float fDif = Mathf.Abs(fTargetRot - m_fCurrentYRot);
			// Shifting source and current by 360 keeps the blend on the short way round. With
			// current -170 and target 170 the gap is 340, but 190 is only 20 away, so both shift
			// to 190.
			if (Mathf.Abs(fTargetRot - (m_fCurrentYRot + 360.0f)) < fDif)
			{
				m_fSourceYRot += 360.0f;
				m_fCurrentYRot += 360.0f;
			}
			if((Mathf.Abs(fTargetRot - (m_fCurrentYRot - 360.0f)) < fDif))
			{
				m_fSourceYRot -= 360.0f;
				m_fCurrentYRot -= 360.0f;
			}
		}
		else
		{
			m_fTargetYRot = Mathf.Clamp(fTargetRot, YRotMin, YRotMax);
		}

		//don't mess up X node
		vLocalTargetDir = XRotNode.transform.parent.InverseTransformDirection(m_vTargetDir);

		//X
		Vector3 vXZ = vLocalTargetDir;
		vXZ.y = 0.0f;
		// The elevation angle is negated because a positive X rotation tips forward downwards. A
		// target as far up as it is out gives -45 before clamping.
		fTargetRot = -Mathf.Atan(vLocalTargetDir.y / vXZ.magnitude) * Mathf.Rad2Deg;
		m_fTargetXRot = Mathf.Clamp(fTargetRot, XRotMin, XRotMax);

		//Since we're now changing our max angle per movement, recalculate tracking rate scale
		if (bNewMovement)
		{
			float fMaxRotDiff = Mathf.Max(Mathf.Abs(m_fTargetXRot - m_fSourceXRot), Mathf.Abs(m_fTargetYRot - m_fSourceYRot));
			m_TrackingRateScale = 90.0f / (fMaxRotDiff + 45.0f);
		}
	}
		

	//Enable/disable with a delay on disabling
	public void Enable(bool bEnabled)
	{
		// Only changes act. Disabling while Idle starts recentering at once; otherwise Firing
		// handles it once the weapon stops.
		if (bEnabled != m_bEnabled)
		{
			m_bEnabled = bEnabled;

			if(!bEnabled && m_eState == EState.Idle)		//Have we only just been told to stop tracking, we're sitting around and are not recentering?
			{
				BeginRecentering();
			}
		}
	}

	public bool IsActive()
	{
		// Recentering also counts as active.
		return m_eState != EState.Idle;
	}
}
