/*
 * Maps SpriteID values, or their names, to sprites in a serialized array indexed by enum order, so
 * the array must list the sprites in the same order as the enum.
 */
using UnityEngine;

public class MissionIcons : MonoBehaviour 
{
	public enum SpriteID
	{
		UnfilledStar,
		FilledStar,
		FilledStar_All,
		
		Story,
		Time,
		Kill,
		Destroy,
        Assassinate,
        Escort,
        Protect,
		HardMode,
		Patrol
	}

	[SerializeField]	private Sprite[] m_sprites;

	public Sprite GetSprite( SpriteID sprite)
	{
		return m_sprites[(int) sprite];
	}

	public Sprite GetSprite( string spriteStr )
	{
		// Enum.Parse is case-sensitive here and throws for any name not in SpriteID.
		SpriteID spriteID = (SpriteID) System.Enum.Parse(typeof(SpriteID), spriteStr);

		return m_sprites[(int) spriteID];
	}
}
