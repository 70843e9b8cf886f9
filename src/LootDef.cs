using UnityEngine;

/// <summary>
/// Stores a description of a single Loot Definition
/// </summary>
public class LootDef : ScriptableObject {
	/// <summary>
	/// Drop rates per item quality, for a single item drop. 
	/// The rates should represent relative chances of each quality being chosen for the drop
	/// </summary>
	public float[] ItemQualityDropRates;

	/// <summary>
	/// An array of animation curves. Each curve represents a drop chance for a single quality level,
	/// vs a provided "Chance of Items dropping". This is for loot with multiple items
	/// </summary>
	public AnimationCurve[] ItemQualityCurves;

	public float LootTableDropChance = 100.0f;

	/// <summary>
	/// Rebuilds the curves only when the array is missing or not exactly five long. In that case
	/// the drop rates are replaced with five zeros as well, discarding any rates already set.
	/// </summary>
	public void Validate() {
		int numQualities = 5;
		if(ItemQualityCurves == null || ItemQualityCurves.Length != numQualities) {
			AnimationCurve[] newItemQualityCurves = new AnimationCurve[numQualities];
			for(int i = 0; i < numQualities; ++i) {
				// Always evaluates at zero
				newItemQualityCurves[i] = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 0.0f);
			}
			ItemQualityCurves = newItemQualityCurves;
			ItemQualityDropRates = new float[numQualities];
		}
	}
}
