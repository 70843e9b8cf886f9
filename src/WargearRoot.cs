/*
 * Scene component carrying a serialised list of emblem entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class WargearRoot : MonoBehaviour
{
    public List<WargearEditorTextureListEntry> m_emblems;
}
