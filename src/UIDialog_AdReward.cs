using UnityEngine;

public class UIDialog_AdReward : PTUIDialogBase
{
	// Called when the continue button is pressed
    public delegate void OnButtonPressed();

    [SerializeField]
	protected PTTextMeshPro m_messageLabel;

	OnButtonPressed m_onContinuePressed = null;

    public override void Close()
    {
        base.Close();

        m_onContinuePressed = null;
    }

    public void SetMessage(string message)
    {
        m_messageLabel.text = message;
    }

	// Assign a function that will be called when the continue button is pressed
	public void SetOnContinuePressed(OnButtonPressed onPressed)
	{
		m_onContinuePressed = onPressed;
	}
	
	/// <summary>
	/// The callback is cleared after it runs, so it fires once even though the overridden Close is
	/// bypassed.
	/// </summary>
	public void Continue()
	{
		base.Close();

		if (m_onContinuePressed != null)
		{
			m_onContinuePressed();
			m_onContinuePressed = null;
		}
	}
}
