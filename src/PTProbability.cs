using System.Collections.Generic;

/// <summary>
/// Weighted random picks. Weights need not add up to one; a weight of zero or less is never
/// picked, and -1 comes back when nothing can be.
/// </summary>
public static class PTProbability
{
	/// <summary>
	/// Picks an index of the weights.
	/// </summary>
	public static int Random(float[] weights)
	{
		List<KeyValuePair<int, float>> entries = new List<KeyValuePair<int, float>>();
		for (int i = 0; i < weights.Length; ++i)
		{
			entries.Add(new KeyValuePair<int, float>(i, weights[i]));
		}
		return Random(entries);
	}

	/// <summary>
	/// Picks the key of one entry, each entry's value being its weight.
	/// </summary>
	public static int Random(List<KeyValuePair<int, float>> entries)
	{
		float total = 0f;
		for (int i = 0; i < entries.Count; ++i)
		{
			if (entries[i].Value > 0f)
			{
				total += entries[i].Value;
			}
		}
		if (total <= 0f)
		{
			return -1;
		}

		float roll = UnityEngine.Random.Range(0f, total);
		int picked = -1;
		for (int i = 0; i < entries.Count; ++i)
		{
			if (entries[i].Value <= 0f)
			{
				continue;
			}
			picked = entries[i].Key;
			roll -= entries[i].Value;
			if (roll < 0f)
			{
				break;
			}
		}
		// A roll on the very top of the range lands on the last entry that has a weight.
		return picked;
	}
}
