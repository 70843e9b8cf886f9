using UnityEngine;

/// <summary>
/// A button bar shared between screens: it starts hidden, and keeps its authored position in
/// m_vInitialPos to go back to.
/// </summary>
public class UISharedButtonBarBase : MonoBehaviour
{
	protected Vector3 m_vInitialPos;

	/// <summary>
	/// Hides the bar and puts it back at its authored position. The bar has no hide animation, so
	/// bInstant changes nothing.
	/// </summary>
	public void Hide( bool bInstant )
	{
		transform.localPosition = m_vInitialPos;
		gameObject.SetActive( false );
	}
}
