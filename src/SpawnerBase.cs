/***************************************************************************

 File:		SpawnerBase.cs
 Desc:
              Defines common interface for progressive spawners so they
              can be run as batches.

 ***************************************************************************/

using UnityEngine;

// Invisible base class can be used en masse for constant spawnage or from scripted events
public class SpawnerBase : MonoBehaviour
{
  /// <summary>
  /// Called once before ProcessSpawning is polled each frame; overrides reset their own run state
  /// here.
  /// </summary>
  public virtual void BeginSpawning()
  {

  }

  /// <summary>
  /// The default reports finished at once, so a sequencer treats a plain base spawner as done
  /// immediately.
  /// </summary>
  public virtual bool ProcessSpawning()
  {
    return true;
  }

	public virtual string GetEditorInfoString()
	{
		return string.Empty;
	}
}
