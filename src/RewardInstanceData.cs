/*
 * Base for per-instance reward display data; UpdateData reseeds the shared RNG so that subclasses
 * filling their fields afterwards start from the instance's seed.
 */
using UnityEngine;

public abstract class RewardInstanceData
{
  protected PTRandom m_rng = new PTRandom(0U, false);

  public virtual void UpdateData(RewardInstance inst, int seed, int scalingLevel)
  {
    m_rng.Seed((uint) seed);
  }

  public abstract Color GetKeyColor();

  public abstract Sprite GetSmallSprite();

  public abstract Sprite GetBackingArt();

  public Sprite LoadLargeSprite()
  {
    Sprite smallSprite = GetSmallSprite();
    // Looks for a same-named large sprite and falls back to the small one.
    Sprite sprite = Resources.Load("LargeRewardSprites/" + smallSprite.name) as Sprite;
    return sprite ?? smallSprite;
  }
}
