/*
 * Tracks a pooled hit-point total for units matching m_unitIDs and ends the objective when the
 * pool crosses a percentage threshold. Spawn events add matching units' HP to the pool, and attack
 * events subtract the reported damage. The threshold m_passHP is recomputed on each spawn as
 * m_passHPPercentage percent of the total. Instant-check modes end in Update as soon as HP reaches
 * the threshold, while End-check modes are settled only when EndObjective runs.
 */
using UnityEngine;

public class ObjectiveHealthBar : Objective
{
	private enum HealthBarType
	{
		DamageEndCheck, 
		DamageInstantCheck,
		ProtectEndCheck,
		ProtectInstantCheck,
	}

	[SerializeField]
	string m_messageTextID = string.Empty;

	[SerializeField]
	[Range (0, 100)]
	int m_passHPPercentage = 2;

	[SerializeField]
	HealthBarType m_passCondition = HealthBarType.DamageInstantCheck;

	[SerializeField]
	string[] m_unitIDs = new string[0];

    [SerializeField]
    bool m_partialStringMatch = true;

	/// <summary>
	/// Placeholder pool of 1000, kept until the first matching spawn replaces it. With the default
	/// 2%, the threshold is 20.
	/// </summary>
	float m_totalHP = 1000;
	float m_currentHP = 1000;
	float m_passHP;
	float m_prevHP = -1;
	bool m_defaultSetting = true;

	public override void Awake()
	{
		base.Awake();

		m_currentHP = m_totalHP;
		m_defaultSetting = true;

		m_passHP = m_totalHP / 100 * m_passHPPercentage;
	}

	public override void BeginObjective()
	{
		base.BeginObjective();

		GetHUDObjective(EHUDObjectiveLayout.HealthBar);

		HUDObjectiveHealthBar healthBar = (m_HUDObjective as HUDObjectiveHealthBar);
		healthBar.Init(m_messageTextID);

		RefreshHUD();
	}

	public override void EndObjective(){
		base.EndObjective();

		// Only an objective that is still Active is settled here. Protect modes pass when HP is at
		// or above the threshold; Damage modes pass when it is at or below.
		if(m_eState == EObjectiveState.Active){
			switch(m_passCondition){
				case HealthBarType.ProtectEndCheck:
				case HealthBarType.ProtectInstantCheck:
					if(m_currentHP < m_passHP)
						ObjectiveEnded(EObjectiveState.Failure);
					else
						ObjectiveEnded(EObjectiveState.Success);	
					break;

				case HealthBarType.DamageEndCheck:
				case HealthBarType.DamageInstantCheck:
					if(m_currentHP > m_passHP)
						ObjectiveEnded(EObjectiveState.Failure);
					else
						ObjectiveEnded(EObjectiveState.Success);	
					break;
			}
			RefreshHUD();
		}
	}
	
	void Update()
	{
		if(m_eState == EObjectiveState.Active)
		{
			if(m_prevHP != m_currentHP){
				RefreshHUD();
			}

			// Only the instant modes end here. Both end once HP is at or below the threshold:
			// Damage with success, Protect with failure.
			if(m_passCondition == HealthBarType.DamageInstantCheck){
				if(m_currentHP <= m_passHP){
					ObjectiveEnded(EObjectiveState.Success);
				}
			}
			else if(m_passCondition == HealthBarType.ProtectInstantCheck){
				if(m_currentHP <= m_passHP){
					ObjectiveEnded(EObjectiveState.Failure);
				}	
			}
		}
	}
	
	public override void OnAttackableObjectEvent(EObjectiveAttackableEvent evt, AttackableObject atk, float damage=0)
	{
		if((evt == EObjectiveAttackableEvent.AttackableAttacked || evt == EObjectiveAttackableEvent.AttackableSpawned))
		{	
			bool bMatch = false;
			
			// An empty ID list matches every unit. Otherwise a unit matches if any listed ID
			// equals its UnitID or, with partial matching, is contained in it.
			if(m_unitIDs.Length == 0)
			{
				bMatch = true;
			}
			else
			{
				for(int i=0;i<m_unitIDs.Length;i++)
				{
                    if ( m_partialStringMatch )
                    {
                        bMatch     |= (atk.UnitID.Contains(m_unitIDs[i]));
                    }
                    else
                    {
				        bMatch     |= (atk.UnitID == m_unitIDs[i]);
                    }
				}
			}
			
			if(bMatch)
			{
				if(evt == EObjectiveAttackableEvent.AttackableAttacked){
					m_currentHP -= damage;							
				}
				else{	
					// The first matching spawn replaces the 1000 placeholder, and later spawns add
					// to the pool. Spawns of 500 and then 300 give a total of 800 and, at 2%, a
					// threshold of 16.
					if(m_defaultSetting){
						m_currentHP = m_totalHP = atk.GetHP();
						m_defaultSetting = false;						
					}
					else{
						m_currentHP += atk.GetHP();
						m_totalHP += atk.GetHP();
					}									
					m_passHP = m_totalHP / 100 * m_passHPPercentage;
				}	
			}
		}
	}

	void RefreshHUD()
	{
		HUDObjectiveHealthBar healthBar = m_HUDObjective as HUDObjectiveHealthBar;
		// HP is passed with the range m_passHP to m_totalHP and the target range 0 to 1, so the
		// bar is measured from the threshold rather than from zero.
		float fProgress = MathUtil.ConvertRangeFloat(m_currentHP, m_passHP, m_totalHP, 0, 1);
		healthBar.Refresh(fProgress);
	}

	class CheckpointData
	{
		public EObjectiveState m_state;
		public float m_currentHP;
		public float m_totalHP;
		public float m_passHP;
		public bool m_defaultSetting;
	}

	public override object CheckpointSave()
	{
		CheckpointData data = new CheckpointData();
		
		data.m_currentHP = m_currentHP;
		data.m_state = m_eState;
		data.m_totalHP = m_totalHP;
		data.m_passHP = m_passHP;
		data.m_defaultSetting = m_defaultSetting;
		
		return data;
	}
	
	public override void CheckpointLoad(object _data)
	{
		CheckpointData data = (CheckpointData)_data;
		
		m_eState = data.m_state;
		m_currentHP = data.m_currentHP;
		m_totalHP = data.m_totalHP;
		m_passHP = data.m_passHP;
		m_defaultSetting = data.m_defaultSetting;

		// BeginObjective creates a new HUD element but leaves the HP fields alone, so the restored
		// values stay.
		if(m_eState == EObjectiveState.Active)
		{
			BeginObjective();
			RefreshHUD();
		}
	}

	public override string GetGoalString()
	{
		return GameText.Get(m_messageTextID);
	}

	public override int GetProgressPercentage(){
		// Progress is measured above the threshold. With total 1000, threshold 20 and current 510,
		// this gives 490/980 = 50%. Damage modes invert the result, so a current of 265 gives 25%
		// and reports 75.
		float current = m_currentHP - m_passHP;
		float total = m_totalHP - m_passHP;
		int percent = (int)((current / total) * 100);

		if(m_passCondition == HealthBarType.ProtectEndCheck || m_passCondition == HealthBarType.ProtectInstantCheck)
			return percent;
		else if(m_passCondition == HealthBarType.DamageInstantCheck || m_passCondition == HealthBarType.DamageEndCheck)
		{
			int inversePercent = 100 - percent;
			return inversePercent;
		}
		return percent;
	}
}
