/*
 * Adds visual styles and back-button handling to a screen button. Each LateUpdate handles a back
 * press, applies highlight-on-awake, pulses the glow overlay's alpha, then calls RefreshState,
 * which picks a style by priority and calls ApplyStyle only when the style or pressed look has
 * changed. ApplyStyle sets the sprite, image and text colours, and creates the glow overlay the
 * first time a highlighted, unpressed style is applied. The Set methods only store flags; the next
 * LateUpdate makes them visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UINavButton : PTUIScreenButton
{
    public Sprite m_defaultSprite;
    public Sprite m_pressedSprite;
    public Sprite m_selectedSprite;
    public Sprite m_highlightedSprite;
    public Sprite m_highlightOverlay;

    public bool m_highlightOnAwake;
    public bool m_toggleTextColorSelected;

    public Color m_defaultColor = Color.white;
    public Color m_nonInteractibleColor = Color.gray;
    public Color m_semiInteractibleColor = Color.red;
    public Color m_unselectedTextColor = Color.black;
    public Color m_selectedTextColor = Color.white;

    /// <summary>
    /// AutoDetect becomes Yes on the first back press while the label carries a dismiss-style
    /// string ID; otherwise it stays AutoDetect and is tested again on later presses.
    /// </summary>
    public enum RespondsToBackButton
    {
        AutoDetect,
        Yes,
        No
    }
    public RespondsToBackButton m_respondToBackButton;

    protected bool m_runningInEditMode;
    protected bool m_semiInteractible;
    protected bool m_selected;
    protected bool m_highlighted;
    protected Style m_visibleStyle;
    protected bool m_visiblePressed;

    protected UnityEngine.UI.Image m_glowOverlay;

    protected float m_fPressTimerRate = 8.0f;
    protected float m_fMaxButtonScale = 1.04f;

    /// <summary>
    /// None is the starting value of m_visibleStyle and is never chosen by RefreshState, so the
    /// first refresh always applies a style.
    /// </summary>
    protected enum Style
    {
        None,
        Default,
        NonInteractible,
        SemiInteractible,
        Selected,
        Highlighted
    };

    protected override void OnEnable()
    {
        base.OnEnable();
        m_runningInEditMode = false;
    }

    /// <summary>
    /// Needs both a label and a PTTextStringID on it; any other ID, or a missing component, gives
    /// false.
    /// </summary>
    private bool HasBackText()
    {
        if (m_textLabel != null)
        {
            PTTextStringID ID = m_textLabel.GetComponent<PTTextStringID>();
            if (ID != null)
            {
                if (ID.StringID == "STR_BACK" || ID.StringID == "STR_NOT_NOW" ||  ID.StringID == "STR_CANCEL" ||
                    ID.StringID == "STR_NO_THANKS" || ID.StringID == "STR_NOTHANKS" ||
                    ID.StringID == "STR_NO" || ID.StringID == "STR_REVERTANDEXIT")
                {
                    return true;
                }
            }
        }
        return false;
    }

    // Returns false if this screen button may shine through.
    // Returns true if another system is in the way.
    private bool IsButtonObscured()
    {
        // Only the topmost raycast hit is tested; with no hits or no RectTransform the button
        // counts as obscured.
        List<RaycastResult> list = new List<RaycastResult>();

        // Raycast into the screen at our vector.
        RectTransform rect = this.GetComponent<RectTransform>();
        if (rect != null)
        {
            PointerEventData p = new PointerEventData(EventSystem.current);
            // The rect centre is local, so it goes to world space before the main camera projects
            // it to screen pixels.
            Vector3 center = this.transform.TransformPoint(rect.rect.center);
            Vector3 pos = PTUIScreenManager.GetMainCamera().WorldToScreenPoint(center);
            p.position = pos;

            EventSystem.current.RaycastAll(p, list);
            if (list.Count > 0)
            {
                if (SceneUtil.IsDescendantOf(this.gameObject.transform, list[0].gameObject.transform))
                {
                    return false;
                }
            }
        }
        return true;
    }

    public override void LateUpdate()
    {
        base.LateUpdate();

        // A back press fires Press only if the button opts in, clicks are not denied and no other
        // UI sits on top, so a covered button ignores it.
        if (Global.BackButtonPressed())
        {
            if ( m_respondToBackButton == RespondsToBackButton.AutoDetect && HasBackText() )
            {
                m_respondToBackButton = RespondsToBackButton.Yes;
            }

            if (m_respondToBackButton == RespondsToBackButton.Yes && !IsClickDenied() && !IsButtonObscured())
            {
                Press();
            }
        }

        // In edit mode the highlight mirrors m_highlightOnAwake every frame; at runtime the flag
        // is consumed once, setting the highlight and clearing itself.
        if (m_runningInEditMode)
        {
            m_highlighted = m_highlightOnAwake;
        }
        else if (m_highlightOnAwake)
        {
            m_highlightOnAwake = false;
            m_highlighted = true;
        }

        if (m_glowOverlay != null && m_glowOverlay.gameObject.activeSelf)
        {
            // Alpha is sin(8t) remapped to 0..1, so the overlay pulses about every 0.79 s (2π/8).
            float t = ((Mathf.Sin(RealTime.time * 8.0f) * 0.5f) + 0.5f);
            Color newColor = m_glowOverlay.color;
            newColor.a = t;
            m_glowOverlay.color = newColor;
        }

        RefreshState();
    }

    public void SetSemiInteractible(bool semiInteractible)
    {
        m_semiInteractible = semiInteractible;
    }

    public void SetHighlighted(bool highlighted)
    {
        m_highlighted = highlighted;
    }

    public void SetSelected(bool selected)
    {
        m_selected = selected;
    }

    public bool IsSemiInteractible()
    {
        return m_semiInteractible;
    }

    public bool IsHighlighted()
    {
        return m_highlighted;
    }

    public bool IsSelected()
    {
        return m_selected;
    }

    public override void RefreshState()
    {
        // Priority is non-interactable, then semi-interactable, then selected, then highlighted; a
        // button both selected and highlighted shows Selected.
        Style wantedStyle = Style.Default;

        if (!IsInteractable())
        {
            wantedStyle = Style.NonInteractible;
        }
        else if (m_semiInteractible)
        {
            wantedStyle = Style.SemiInteractible;
        }
        else if (m_selected)
        {
            wantedStyle = Style.Selected;
        }
        else if (m_highlighted)
        {
            wantedStyle = Style.Highlighted;
        }

        // The pressed look follows the base m_pressTimer, turning on while it is positive and off
        // once it reaches zero; the earlier value is kept to detect a change.
        bool visiblePressed = m_visiblePressed;

        if (m_visiblePressed)
        {
            if (m_pressTimer <= 0.0f)
            {
                m_visiblePressed = false;
            }
        }
        else
        {
            if (m_pressTimer > 0.0f)
            {
                m_visiblePressed = true;
            }
        }

        if (wantedStyle != m_visibleStyle || visiblePressed != m_visiblePressed)
        {
            m_visibleStyle = wantedStyle;
            m_visiblePressed = m_pressed;

            ApplyStyle();
        }
    }

    /// <summary>
    /// The overlay is a child stretched over the whole button with a sliced sprite, made first
    /// sibling so it draws behind the button's other children.
    /// </summary>
    private void SpawnGlowOverlay()
    {
        GameObject GO = new GameObject("GlowOverlay");
        GO.transform.SetParent(this.transform, false);
        RectTransform RT = GO.AddComponent<RectTransform>();
        RectTransform buttonRT = this.GetComponent<RectTransform>();
        RT.SetAsFirstSibling();

        m_glowOverlay = GO.AddComponent<UnityEngine.UI.Image>();
        m_glowOverlay.sprite = m_highlightOverlay;
        m_glowOverlay.type = UnityEngine.UI.Image.Type.Sliced;

        RT.pivot = buttonRT.pivot;
        RT.anchoredPosition = Vector2.zero;
        RT.anchorMin = Vector2.zero;
        RT.anchorMax = Vector2.one;
        RT.offsetMin = Vector2.zero;
        RT.offsetMax = Vector2.zero;
    }

    public void ApplyStyle()
    {
        // Text colour also starts from m_defaultColor, so Selected and Highlighted keep default
        // colours unless a case below changes them.
        Color targetColor = m_defaultColor;
        Color targetTextColor = m_defaultColor;
        Sprite sprite = m_defaultSprite;

        switch (m_visibleStyle)
        {
            case Style.NonInteractible:
                targetColor = m_nonInteractibleColor;
                targetTextColor = m_nonInteractibleColor;
                break;
            case Style.SemiInteractible:
                targetColor = m_semiInteractibleColor;
                targetTextColor = m_semiInteractibleColor;
                break;
            case Style.Selected:
                sprite = m_selectedSprite;
                break;
            case Style.Highlighted:
                sprite = m_highlightedSprite;
                break;
            case Style.Default:
                break;
        }

        // The glow shows only while highlighted and not pressed, and is never created in edit
        // mode; any other style hides an existing one.
        if (m_visibleStyle == Style.Highlighted && !m_visiblePressed)
        {
            if (m_glowOverlay == null)
            {
                if (!m_runningInEditMode)
                {
                    SpawnGlowOverlay();
                }
            }
            else if (!m_glowOverlay.gameObject.activeSelf)
            {
                m_glowOverlay.gameObject.SetActive(true);
            }
        }
        else if (m_glowOverlay && m_glowOverlay.gameObject.activeSelf)
        {
            m_glowOverlay.gameObject.SetActive(false);
        }

        // The pressed sprite replaces the style sprite only while the button is interactable.
        if (m_visiblePressed && IsInteractable())
        {
            sprite = m_pressedSprite;
        }

        UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image>();
        if (image)
        {
            image.sprite = sprite;
            image.color = targetColor;
        }

        if (m_textLabel != null)
        {
            // With the toggle on, Selected takes m_selectedTextColor, Default takes
            // m_unselectedTextColor, and other styles keep the style colour, so Highlighted gets
            // m_defaultColor.
            if (m_toggleTextColorSelected)
            {
                if (m_visibleStyle == Style.Selected)
                {
                    m_textLabel.color = m_selectedTextColor;
                }
                else if (m_visibleStyle == Style.Default)
                {
                    m_textLabel.color = m_unselectedTextColor;
                }
                else
                {
                    m_textLabel.color = targetTextColor;
                }
            }
            else
            {
                m_textLabel.color = targetTextColor;
            }
        }
    }
}
