/*
 * Keeps a static table of attack templates keyed by string ID. The private add methods build an
 * AttackInfo for an enemy or player source and store it, and Get copies a stored template into an
 * AttackInfo that the caller supplies.
 */
using System.Collections.Generic;

public class AttackData
{
	// attacks that are used by multiple systems
	private AttackData() {	}
	private static AttackData s_Instance = null;
	/// <summary>
	/// Static, so every instance shares it; Dictionary.Add throws on a repeated ID, so each ID can
	/// be registered only once.
	/// </summary>
	private static Dictionary<string, AttackInfo> s_Data = new Dictionary<string, AttackInfo>();
	private static AttackInfo s_TempInfo = new AttackInfo();

	public static AttackData GetInstance() 
	{
		if(s_Instance == null) 
		{
			s_Instance = new AttackData();
		}
		return s_Instance;
	}

	void AddEnemyAttack(string strID, AttackType eType, float fBaseDamage, bool bBlockable, float fAoEPercentage = 0, float fBlastRadius = 0, float fFallOffPercentage = 0)
	{
		AttackInfo attack = new AttackInfo(eType, AttackSource.Enemy, fBaseDamage, string.Empty);
		attack.Blockable = bBlockable;
		attack.BlastRadius = fBaseDamage;	// default to base damage
		attack.AoEPercentage = fAoEPercentage;
		attack.FalloffPercentage = fFallOffPercentage;
		s_Data.Add(strID, attack);
	}

	void AddPlayerAttack(string strID, AttackType eType, float fBaseDamage, float fAoEPercentage = 0, float fBlastRadius = 0, float fFallOffPercentage = 0)
	{
		AttackInfo attack = new AttackInfo(eType, AttackSource.Player, fBaseDamage, string.Empty);
		attack.BlastRadius = fBlastRadius;
		attack.AoEPercentage = fAoEPercentage;
		attack.FalloffPercentage = fFallOffPercentage;
		s_Data.Add(strID, attack);
	}

	/// <summary>
	/// An unknown ID leaves atk untouched and gives no signal of the miss; a hit fills the caller's
	/// object rather than replacing it.
	/// </summary>
	public void Get(string strID, AttackInfo atk)
	{
		if (s_Data.TryGetValue(strID, out s_TempInfo))
		{
			atk.CopyFrom(s_TempInfo);
		}
	}
}
