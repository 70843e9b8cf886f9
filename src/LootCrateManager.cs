/*
 * Keeps a static list of live loot crates so that a screen tap can collect one. Crates add
 * themselves in Spawn and remove themselves when their fly-in ends; Reset empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class LootCrateManager
{
  static List<LootCrate> s_ActiveCrates = new List<LootCrate>();

  public LootCrateManager()
  {}

  public static void Reset()
  {
    s_ActiveCrates.Clear();
  }
  public static void Add( LootCrate c )
  {
    s_ActiveCrates.Add( c );
  }
  public static void Remove( LootCrate c )
  {
    s_ActiveCrates.Remove( c );
  }

   /// <summary>
   /// Collects the first active crate, in registration order, whose screen position lies within an
   /// eighth of the screen height of the touch, and returns whether one was found. Example: on a
   /// 1080-pixel-high screen the radius is 135 pixels. At most one crate is collected per tap.
   /// </summary>
   public static bool CheckForTaps(Vector2 touchPos)
  {
    for( int iCrate = 0; iCrate < s_ActiveCrates.Count; iCrate++)
    {
      if( s_ActiveCrates[iCrate].IsActive( ))
      {
        float fScreenRadiusPixels = Screen.height * 0.125f;
        Camera GameCam = Game.GetInstance().GetCameraManager().GetMainCamera();

        Vector3 worldPos   = s_ActiveCrates[iCrate].transform.position;
        Vector3 screenPos  = GameCam.WorldToScreenPoint( worldPos );

        Vector2 screenPos2d = new Vector2( screenPos.x, screenPos.y );
        Vector2 dPos        = screenPos2d - touchPos;

        if( dPos.magnitude < fScreenRadiusPixels )
        {
          // tapped!
          s_ActiveCrates[iCrate].Collect();
          return true;
        }
      }
    }
    return false;
  }
}
