/*
 * Keeps the last awoken main button bar as a static instance, starts it hidden and records its
 * starting local position in the shared base field.
 */
using UnityEngine;

public class UIMainButtonBar : UISharedButtonBarBase
{
    private static UIMainButtonBar s_Instance;

    private void Awake()
    {
        UIMainButtonBar.s_Instance = this;
        base.gameObject.SetActive(false);
        base.m_vInitialPos = base.transform.localPosition;
    }

    public static UIMainButtonBar GetInstance()
    {
        return s_Instance;
    }
}
