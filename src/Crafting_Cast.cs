/*
 * Animates a cast opening: both halves move apart by val times m_distanceChange and every piston
 * widens by that same distance. Awake records the start positions and takes the base piston width
 * from the first left piston. For val 0.5 and distance 36, the left cast moves +18, the right -18,
 * and pistons grow by 18.
 */
using UnityEngine;

public class Crafting_Cast : MonoBehaviour 
{
	[SerializeField]
	private GameObject m_leftCast;			
	[SerializeField]
	private RectTransform[] m_leftPistons;	
	[SerializeField]
	private GameObject[] m_leftWheels;	
	
	[SerializeField]
	private GameObject m_rightCast;		
	[SerializeField]
	private RectTransform[] m_rightPistons;		
	[SerializeField]
	private GameObject[] m_rightWheels;		

	private float m_leftCastStartX;
	private float m_rightCastStartX;


	[SerializeField]
	private float m_distanceChange = 36f;
	private float m_pistonMinSize;
	private float m_jointMinSize;

	void Awake()
	{
		m_leftCastStartX = m_leftCast.transform.localPosition.x;
		m_rightCastStartX = m_rightCast.transform.localPosition.x;
		m_pistonMinSize = m_leftPistons[0].sizeDelta.x;
	}

	public void UpdateObjects(float val)
	{
		float moveDistance = val * m_distanceChange;

		// move casts
		{
			Vector3 vec;
			vec = m_leftCast.transform.localPosition;
			vec.x = m_leftCastStartX + moveDistance;
			m_leftCast.transform.localPosition = vec;
				
			vec = m_rightCast.transform.localPosition;
			vec.x = m_rightCastStartX - moveDistance;
			m_rightCast.transform.localPosition = vec;
		}

		// lengthen pistons
		for(int i = 0; i < 3; i++)
		{
			Vector2 vec;
			vec = m_leftPistons[i].sizeDelta;
			vec.x = m_pistonMinSize + moveDistance;
			m_leftPistons[i].sizeDelta = vec;

			vec = m_rightPistons[i].sizeDelta;
			vec.x = m_pistonMinSize + moveDistance;
			m_rightPistons[i].sizeDelta = vec;
		}
	}
}
