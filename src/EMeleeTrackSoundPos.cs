/// <summary>
/// Where a melee track sound plays from; Player plays it at the melee centre.
/// </summary>
public enum EMeleeTrackSoundPos
{
	Player,
	PlayerWeapon,
	PlayerBody,
	EnemyWeapon,
	EnemyBody,
	EnemyCustom
}
