/*
 * Finds the attackable object that later stages work on and stores it on the parent
 * FB_BaseTutorial. An object passed through SetAttackableObject takes priority. Otherwise the
 * first active object whose ID equals UnitID is looked up once, on entry. Process succeeds as soon
 * as the parent holds an object. It fails once the summed time steps reach fTimeOut without one,
 * for example on the frame the total reaches 10 with the default value.
 */
using UnityEngine;

public class BaseTutorial_FindAttackableObject : PTTutorialStage
{

	#region PTTutorialStage implementation
	[SerializeField]string UnitID = string.Empty;

	[SerializeField]float fTimeOut = 10f;
	private float m_fTimoutTimer;
	
	public override void OnEnter()
	{
		base.OnEnter();
		
		m_fTimoutTimer = 0f;
		if(null == m_atkObj)
		{
			AttackableObjectReference aor = AttackableObjectManager.GetFirstActiveObjectRefWithID(UnitID);
			if(aor != null && aor.IsValid())
			{
				((FB_BaseTutorial)m_parentTutorial).AttackableObject = aor.Attackable;
			}
			else
			{
				OnFailed();
			}
		}
		else
		{
			((FB_BaseTutorial)m_parentTutorial).AttackableObject = m_atkObj;
		}
	}
	
	public override bool Process(float fTimeStep)
	{
		m_fTimoutTimer += fTimeStep;
		if(((FB_BaseTutorial)m_parentTutorial).AttackableObject != null)
		{
			OnSucceeded();
		}
		else if(m_fTimoutTimer >= fTimeOut)
		{
			OnFailed();
		}
		
		return GetStageIsCompleted();
	}
	
	public override void OnExit ()
	{
		base.OnExit ();
	}
	#endregion

	private AttackableObject m_atkObj;
	public void SetAttackableObjectID(string id)
	{
		UnitID = id;
	}

	public void SetAttackableObject(AttackableObject ao)
	{
		m_atkObj = ao;
	}


}
