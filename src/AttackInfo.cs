using UnityEngine;

/// <summary>
/// does some kind of attack inflict damage?
/// </summary>
public class AttackInfo
{
    public AttackDamageType		DamageType;			// single or spread
	public AttackType			Type;				// neutral, elemental (fire, ice), etc
	public AttackSource			Source;				// player, enemy, etc
    public int					Level;				// the attack level (hypijump, hyperlevel kills, etc). doesn't necessarily increase damage.
	public ItemSlot				Slot;				// if player attack, which slot did it come from?
	public bool					Blockable;			// missiles blockable by the player's shield arm?
	public bool					Blocked;			// was the blockable object blocked?
	public AttackHitFlash		HitFlash;			// what kind of fx on hit?
	public int					NPCAttackID;		// type of attack e.g. NPC_WORM_FIRE
	public float				Damage;				// the basic damage
	public float				AoEPercentage;		// the area of effect damage as a percentage of main damage
    public float				BlastRadius;		// if not 0 then blast radius is overridden
	public float				FalloffPercentage;	// share of the blast radius where damage starts to drop, reaching none at the edge
	public bool					Crit;				// double damage, for knights.
	public bool					DirectHit;			// was it a direct hit or blast?
	public Vector3				HitPos = Vector3.zero;		// spot where the action happens
	public Vector3				HitNormal = Vector3.zero;	// surface normal
	public Collider				HitCollider;
	public Vector3				SourcePos = Vector3.zero;	// the position of the thing that sourced this attack, for proper missile blocking (sometimes needed when attack is raycast)
	public Vector3				OriginPos = Vector3.zero;	// the position where the attack has been launched (usually weapon, and is used to calculate level requirements)
	public string				SourceUnitID = string.Empty;// for player lists
	public FactionType			SourceFaction = FactionType.Ork;	// who does this damage belong to?

	public static int PlayerAttackTypeCount = 10;
	/// <summary>
	/// These must match the number of AttackType values; ArmorDef resistance arrays are sized from
	/// this.
	/// </summary>
	public static int TotalAttackTypeCount = 21;

    public AttackInfo()
    {
        
    }

	public AttackInfo(AttackType t, AttackSource s, float fDamage, string sUnitID = "" )
	{
		Type = t;
		Source = s;
		Damage = fDamage;
		// Attacks built this way count as direct hits; the parameterless constructor leaves this
		// false.
		DirectHit = true;
		SourceUnitID = sUnitID;
	}

    /// <summary>
    /// Only part of the state is copied: DamageType, Blocked, Crit, DirectHit, the origin and
    /// source fields, and NPCAttackID keep the values already on the target.
    /// </summary>
    public void CopyFrom( AttackInfo src )
    {
		Type = src.Type;
		Source = src.Source;
		Slot = src.Slot;
		Blockable = src.Blockable;
		HitFlash = src.HitFlash;
		Damage = src.Damage;
		AoEPercentage = src.AoEPercentage;
		BlastRadius = src.BlastRadius;
		FalloffPercentage = src.FalloffPercentage;
        HitPos = src.HitPos;
		HitNormal = src.HitNormal;
		HitCollider = src.HitCollider;
        SourcePos = src.SourcePos;
        Level = src.Level;
    }
}
