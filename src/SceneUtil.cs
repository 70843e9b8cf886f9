/*
 * Static helpers that walk a Unity transform hierarchy by recursing through each child index. They
 * search it, push a layer or hide flags down it, reassign text on its PTTextMeshPro components, or
 * climb a parent chain upward.
 */
using UnityEngine;

public class SceneUtil
{
    public static GameObject FindChildGameObjectRecursive(GameObject parent, string strName)
    {
        // Recurse through all child objects until we find the object
        int count = parent.transform.childCount;
        for (int iChild = 0; iChild < count; iChild++)
        {
            Transform child = parent.transform.GetChild(iChild);
            GameObject childgo = child.gameObject;

            // The search is depth-first: a child's whole subtree is searched before its later
            // siblings, so the first match in that order wins; the starting parent's own name is
            // never compared.
            if (childgo.gameObject.name == strName)
            {
                return childgo;
            }

            GameObject obj = FindChildGameObjectRecursive(childgo, strName);
            if (obj != null)
            {
                return obj;
            }
        }
        
        return null;
    }

    public static void SetLayerRecursive(GameObject obj, int layer)
    {
        // set the layer on ourself
        obj.layer = layer;

        // Set the layer on the children
        for (int iChild = 0; iChild < obj.transform.childCount; iChild++)
        {
            SceneUtil.SetLayerRecursive(obj.transform.GetChild(iChild).gameObject, layer);
        }
    }

    public static void SetHideFlagsRecursive(GameObject obj, HideFlags flags)
    {
        // set the hideflags on ourself
        obj.hideFlags = flags;

        // Set the hideflags on the children
        for (int iChild = 0; iChild < obj.transform.childCount; iChild++)
        {
            SceneUtil.SetHideFlagsRecursive(obj.transform.GetChild(iChild).gameObject, flags);
        }
    }

    public static void ForciblyRefreshTextMeshProRecursive(Transform t)
    {
        var textMeshPro = t.GetComponent<PTTextMeshPro>();
        // Only components that are enabled and active in the hierarchy get their current text
        // assigned back to them; children are still visited either way.
        if ((null != textMeshPro) && textMeshPro.enabled && textMeshPro.gameObject.activeInHierarchy)
        {
            string txt = textMeshPro.text;
            textMeshPro.text = txt;
        }

        for (int iChild = 0; iChild < t.childCount; iChild++)
        {
            ForciblyRefreshTextMeshProRecursive(t.GetChild(iChild));
        }
    }

    /// <summary>
    /// The walk starts at obj itself, so IsDescendantOf(x, x) returns true; a null obj returns
    /// false at once.
    /// </summary>
    public static bool IsDescendantOf(Transform parent, Transform obj)
    {
        while (obj != null)
        {
            if (obj == parent)
            {
                return true;
            }
            obj = obj.parent;
        }
        return false;
    }
}
