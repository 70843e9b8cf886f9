/*
 * On Awake, activates every row in ShowOnlyOnAndroid and reparents the rows of the two move lists
 * to the end of the left or right column, in list order.
 */
using System.Collections.Generic;
using UnityEngine;

public class SettingsScreenOrganiser : MonoBehaviour
{
	public Transform LeftColumn;

	public Transform RightColumn;

	public List<Transform> MoveToLeftOnAndroid = new List<Transform>();

	public List<Transform> MoveToRightOnAndroid = new List<Transform>();

	public List<Transform> ShowOnlyOnAndroid = new List<Transform>();

	private void Awake()
	{
		using (List<Transform>.Enumerator androidRows = this.ShowOnlyOnAndroid.GetEnumerator())
		{
			while (androidRows.MoveNext())
			{
				Transform androidRow = androidRows.Current;
				androidRow.gameObject.SetActive(true);
			}
		}
		using (List<Transform>.Enumerator leftRows = this.MoveToLeftOnAndroid.GetEnumerator())
		{
			while (leftRows.MoveNext())
			{
				Transform leftRow = leftRows.Current;
				// Passing false keeps each row's local transform values under its new parent.
				// SetAsLastSibling then appends it after the column's existing children, so rows
				// end up in list order.
				leftRow.SetParent(this.LeftColumn, false);
				leftRow.SetAsLastSibling();
			}
		}
		using (List<Transform>.Enumerator rightRows = this.MoveToRightOnAndroid.GetEnumerator())
		{
			while (rightRows.MoveNext())
			{
				Transform rightRow = rightRows.Current;
				rightRow.SetParent(this.RightColumn, false);
				rightRow.SetAsLastSibling();
			}
		}
	}
}
