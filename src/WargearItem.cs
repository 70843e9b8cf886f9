/*
 * Attaches the child objects of a wargear item prefab to named bones of a knight. Each
 * WargearItemAttachment holds a key that WargearDatabase resolves to a WargearAttachmentDef, and
 * that def's attachPoint is then searched for recursively under the target. Attach reparents
 * children onto the found bone, while DoPreviewAttachment only copies the bone's pose without
 * reparenting. The texture references and file-name strings are serialised data that travel with
 * the prefab.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class WargearItemAttachment
{
    public WargearItemAttachment(GameObject childObj)
    {
        m_child = childObj;
    }

    public GameObject m_child;
    /// <summary>
    /// A key passed to FindAttachmentDef, not a bone name itself.
    /// </summary>
    public string m_attachPoint = string.Empty;
}

public class WargearItem : MonoBehaviour
{
    [SerializeField]
    Texture2D m_DiffuseMap;
    [SerializeField]
    Texture2D m_SpecularMap;
    [SerializeField]
    Texture2D m_NormalMap;
    [SerializeField]
    Texture2D m_PrimaryMask;
    [SerializeField]
    Texture2D m_SecondaryMask;
    [SerializeField]
    Texture2D m_TrimMask;
    [SerializeField]
    Texture2D m_DamageMap;

    public List<WargearItemAttachment> m_Attachments = new List<WargearItemAttachment>();

    public string m_DiffuseMapFileName = string.Empty;
    public string m_SpecularMapFileName = string.Empty;
    public string m_NormalMapFileName = string.Empty;
    public string m_PrimaryMaskFileName = string.Empty;
    public string m_SecondaryMaskFileName = string.Empty;
    public string m_TrimMaskFileName = string.Empty;
    public string m_DamageMapFileName = string.Empty;

    /// <summary>
    /// Snaps this item to its parent's origin. Then, if an object named "Player" exists, it copies
    /// each resolvable bone's world position, rotation and lossy scale onto the matching child,
    /// leaving the hierarchy unchanged. Without such an object, nothing moves beyond that reset.
    /// </summary>
    public void DoPreviewAttachment()
    {
        this.transform.localPosition = Vector3.zero;
        this.transform.localRotation = Quaternion.identity;
        this.transform.localScale = Vector3.one;

        GameObject player = GameObject.Find("Player");
        if (player != null)
        {
            foreach (WargearItemAttachment attachObj in m_Attachments)
            {
                if (attachObj.m_child != null)
                {
                    WargearAttachmentDef attachDef = WargearDatabase.GetInstance().FindAttachmentDef(attachObj.m_attachPoint);
                    if (attachDef != null)
                    {
                        GameObject attachPoint = SceneUtil.FindChildGameObjectRecursive(player, attachDef.attachPoint);
                        if (attachPoint)
                        {
                            attachObj.m_child.transform.position = attachPoint.transform.position;
                            attachObj.m_child.transform.rotation = attachPoint.transform.rotation;
                            attachObj.m_child.transform.localScale = attachPoint.transform.lossyScale;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reparents each child whose key resolves and whose bone exists under player, and zeroes its
    /// local pose so it sits exactly on the bone. Skipped entries stay where they were. The
    /// returned list holds only the moved children, and a null player gives an empty list.
    /// </summary>
    public List<GameObject> Attach(GameObject player)
    {
        List<GameObject> attachedObjects = new List<GameObject>();

        if (player != null)
        {
            foreach (WargearItemAttachment attachObj in m_Attachments)
            {
                if (attachObj.m_child != null)
                {
                    WargearAttachmentDef attachDef = WargearDatabase.GetInstance().FindAttachmentDef(attachObj.m_attachPoint);
                    if (attachDef != null)
                    {
                        GameObject attachPoint = SceneUtil.FindChildGameObjectRecursive(player, attachDef.attachPoint);
                        if (attachPoint)
                        {
                            attachObj.m_child.transform.parent = attachPoint.transform;
                            attachObj.m_child.transform.localPosition = Vector3.zero;
                            attachObj.m_child.transform.localRotation = Quaternion.identity;
                            attachObj.m_child.transform.localScale = Vector3.one;
                            attachedObjects.Add(attachObj.m_child);
                        }
                    }
                }
            }
        }

        return attachedObjects;
    }
}
