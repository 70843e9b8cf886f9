/*
 * Base dialog state. Open activates the object, marks it open and resets the result to -1, Close
 * clears the flag and deactivates, and subclasses record a choice with SetResult.
 */
using UnityEngine;

public class PTUIDialogBase : MonoBehaviour
{
	private bool m_open = false;
	private int m_result;

	public bool IsOpen()
	{
		return m_open;
	}

	public virtual void Open(PTUIDialogDefinition def)
	{
		this.Open();
	}

	public virtual void Open()
	{
		gameObject.SetActive(true);
		m_open = true;
		m_result = -1;
	}
	
	protected virtual void Update()
	{
	}

	public virtual void Close()
	{
		m_open = false;
		gameObject.SetActive(false);
		
	}

	protected void SetResult(int result)
	{
		m_result = result;
	}
	public int GetResult()
	{
		return m_result;
	}
}
