/*
 * Scrolls each track texture by how far a point half a track width to that side moves along the
 * tank's forward axis, wrapping the offset. It also rolls every listed wheel by the distance
 * covered by the track on the camera's side. Tracking positions carry over between frames, and the
 * first frame after pool allocation counts as zero movement.
 */
using UnityEngine;
using System.Collections.Generic;

public class TankTracks : PTPoolable
{
	public Renderer m_leftTrack;
	public Renderer m_rightTrack;
	public List<TankTrackWheel> m_wheels;
	private float m_leftTrackScroll;
	private float m_rightTrackScroll;

	public float m_halfWidth = 3.0f;
	public float m_metresPerVWrap = 8.0f;

	private Vector3 m_leftTrackingPos;
	private Vector3 m_rightTrackingPos;
	private bool m_firstTime;

	public override void OnAllocFromPool()
	{
		m_leftTrackScroll = 0.0f;
		m_rightTrackScroll = 0.0f;
		m_firstTime = true;
	}

	void Update () {

		Vector3 lastLeftTrackingPos = m_leftTrackingPos;
		Vector3 lastRightTrackingPos = m_rightTrackingPos;
		UpdateTrackingPositions();

		if(m_firstTime) 
		{
			lastLeftTrackingPos = m_leftTrackingPos;
			lastRightTrackingPos = m_rightTrackingPos;
			m_firstTime = false;
		}

		Vector3 leftDelta = (m_leftTrackingPos-lastLeftTrackingPos);
		Vector3 rightDelta = (m_rightTrackingPos-lastRightTrackingPos);

		float leftDot = Vector3.Dot(leftDelta, transform.forward);
		float rightDot = Vector3.Dot(rightDelta, transform.forward);

		// One full texture wrap happens every m_metresPerVWrap metres, so 2 metres forward with a
		// value of 8 adds a quarter.
		m_leftTrackScroll += (leftDot /m_metresPerVWrap);
		m_rightTrackScroll += (rightDot /m_metresPerVWrap);

		// Wraps by whole units so each offset stays near the range -1 to 1.
		if(m_rightTrackScroll > 1.0f)
			m_rightTrackScroll--;
		if(m_leftTrackScroll > 1.0f)
			m_leftTrackScroll--;
		if(m_rightTrackScroll < -1.0f)
			m_rightTrackScroll++;
		if(m_leftTrackScroll < -1.0f)
			m_leftTrackScroll++;

		m_leftTrack.material.mainTextureOffset = new Vector2(0.0f, m_leftTrackScroll);
		m_rightTrack.material.mainTextureOffset = new Vector2(0.0f, m_rightTrackScroll);

		// Spin those wheels around to match velocity!
		Vector3 wheelRotation = new Vector3();
		wheelRotation.y = 0.0f;
		wheelRotation.z = 0.0f;

		Vector3 camPos = Game.GetInstance().GetCameraManager().GetMainCamera().transform.position;
		// Positive when the camera is on the tank's right-hand side.
		float camSide = Vector3.Dot(transform.right, camPos-transform.position );
		float upDownDistance = camSide>0.0f?rightDot:leftDot;	// Take the spin that's going to face camera first...

		for(int i = 0; i < m_wheels.Count; i++)
		{
			TankTrackWheel wheel = m_wheels[i];		
			// Degrees are distance over circumference times 360, so 1 metre on a wheel of radius
			// 0.5 gives about 115 degrees.
			wheelRotation.x = (upDownDistance / (wheel.m_radius * 2.0f *  Mathf.PI)) * 360.0f;
			wheel.m_transform.Rotate(wheelRotation);
		}
	}

	void UpdateTrackingPositions()
	{
		m_leftTrackingPos = transform.position + transform.right * -m_halfWidth;
		m_rightTrackingPos = transform.position + transform.right* m_halfWidth;
	}
}
