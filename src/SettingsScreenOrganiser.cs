using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Rearranges the settings rows into two columns and turns on rows marked for Android. It does this
/// unconditionally in Awake.
/// </summary>
public class SettingsScreenOrganiser : MonoBehaviour
{
	public Transform LeftColumn;

	public Transform RightColumn;

	public List<Transform> MoveToLeftOnAndroid = new List<Transform>();

	public List<Transform> MoveToRightOnAndroid = new List<Transform>();

	public List<Transform> ShowOnlyOnAndroid = new List<Transform>();

	private void Awake()
	{
		using (List<Transform>.Enumerator enumerator = this.ShowOnlyOnAndroid.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				Transform current = enumerator.Current;
				current.gameObject.SetActive(true);
			}
		}
		using (List<Transform>.Enumerator enumerator2 = this.MoveToLeftOnAndroid.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				Transform current2 = enumerator2.Current;
				// Passing false keeps local layout values, so the row fits the new column's
				// layout. SetAsLastSibling keeps the list order as the display order.
				current2.SetParent(this.LeftColumn, false);
				current2.SetAsLastSibling();
			}
		}
		using (List<Transform>.Enumerator enumerator3 = this.MoveToRightOnAndroid.GetEnumerator())
		{
			while (enumerator3.MoveNext())
			{
				Transform current3 = enumerator3.Current;
				current3.SetParent(this.RightColumn, false);
				current3.SetAsLastSibling();
			}
		}
	}
}
