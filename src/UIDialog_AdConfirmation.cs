/*
 * Two-button dialog: Continue and Cancel close it and then run the callback set for that button,
 * if there is one.
 */
using UnityEngine;

public class UIDialog_AdConfirmation : PTUIDialogBase
{
    public delegate void OnButtonPressed();

    [SerializeField]
    protected PTTextMeshPro m_messageLabel;

    private OnButtonPressed m_onPositiveButton;
    private OnButtonPressed m_onNegativeButton;

    /// <summary>
    /// Clears both callbacks so a later showing starts without them. Continue and Cancel call
    /// base.Close instead, which keeps the callback alive until it has run.
    /// </summary>
    public override void Close()
    {
        base.Close();

        m_onPositiveButton = null;
        m_onNegativeButton = null;
    }

    public void SetMessage(string message)
    {
        m_messageLabel.text = message;
    }

    public void SetOnPositiveButton(OnButtonPressed onPositiveButton)
    {
        m_onPositiveButton = onPositiveButton;
    }

    public void SetOnNegativeButton(OnButtonPressed onNegativeButton)
    {
        m_onNegativeButton = onNegativeButton;
    }

    public void Continue()
    {
        base.Close();

        if (m_onPositiveButton != null)
        {
            m_onPositiveButton();
        }
    }

    public void Cancel()
    {
        base.Close();

        if (m_onNegativeButton != null)
        {
            m_onNegativeButton();
        }
    }

}
