/*
 * Keeps the last awoken knight menus bar as a static instance, starts it hidden and records its
 * starting local position in the shared base field.
 */
using UnityEngine;

public class UIKnightMenusBar : UISharedButtonBarBase
{
    private static UIKnightMenusBar s_Instance;

    private void Awake()
    {
        UIKnightMenusBar.s_Instance = this;
        base.gameObject.SetActive(false);
        base.m_vInitialPos = base.transform.localPosition;
    }

    public static UIKnightMenusBar GetInstance()
    {
        return s_Instance;
    }
}
