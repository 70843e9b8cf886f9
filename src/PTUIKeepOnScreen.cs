/*
 * Keeps a UI element inside a full-screen panel by shifting its anchored position so that its
 * pivot-adjusted edges lie between 0 and the panel's width and height. On enable it waits three
 * frames before checking, while SetDesiredPosition clamps a given position at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PTUIKeepOnScreen : MonoBehaviour
{
    [SerializeField]
    RectTransform m_UiElement;
    [SerializeField]
    RectTransform m_parentFullScreenPanel;
    [SerializeField]
    bool m_FixPositionOnEnable = true;

    private void OnEnable()
    {
        if (m_FixPositionOnEnable)
            MoveObjectInsideScreen();
    }

    public void MoveObjectInsideScreen()
    {
        StartCoroutine(FixObjectPos());
        
    }

    IEnumerator FixObjectPos()
    {
        yield return null;
        yield return null;
        yield return null;

        CheckAndFixPositionObj(m_UiElement.anchoredPosition);
    }

    void CheckAndFixPositionObj(Vector2 desiredPosition)
    {

        // Each overflowing edge adds a correction to status. Example: with a panel width of 1000,
        // an element width of 200 and a pivot x of 0.5, an x of 950 puts the right edge at 1050,
        // so status.x is -50 and the element ends at 900. An element wider than the panel gets
        // both corrections, and they add together.
        Vector2 status = Vector2.zero;
        Vector2 origPosition = desiredPosition;

        // The x and y checks both allow for the pivot.
        if (origPosition.x + m_UiElement.rect.width * (1f - m_UiElement.pivot.x) > m_parentFullScreenPanel.rect.width)
        {
            status += -Vector2.right * (origPosition.x + (1f - m_UiElement.pivot.x) * m_UiElement.rect.width - m_parentFullScreenPanel.rect.width);
        }

        if (origPosition.x - m_UiElement.rect.width * m_UiElement.pivot.x < 0)
        {
            status += Vector2.right * Mathf.Abs(origPosition.x - m_UiElement.rect.width * m_UiElement.pivot.x);
        }

        if (origPosition.y + m_UiElement.rect.height * (1f - m_UiElement.pivot.y) > m_parentFullScreenPanel.rect.height)
        {
            status += -Vector2.up * (origPosition.y + m_UiElement.rect.height * (1f - m_UiElement.pivot.y) - m_parentFullScreenPanel.rect.height);
        }

        if (origPosition.y - m_UiElement.rect.height * m_UiElement.pivot.y < 0)
        {
            status += Vector2.up * Mathf.Abs(origPosition.y - m_UiElement.rect.height * m_UiElement.pivot.y);
        }

        m_UiElement.anchoredPosition = desiredPosition + status;
    }

    public void SetDesiredPosition(Vector2 desiredPosition)
    {
        CheckAndFixPositionObj(desiredPosition);
    }
}
