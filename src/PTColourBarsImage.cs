/*
 * A UI graphic that draws colour bands across its rect. It builds one quad for each neighbouring
 * pair of entries in m_splits, whose m_split values are 0–1 positions along the horizontal axis,
 * or along the vertical axis when m_vertical is set. With m_interpolate, each quad's far edge
 * takes the next split's colour, so the bands blend into each other. Without it, each band is
 * solid in its starting split's colour and the last split's colour goes unused. The split
 * positions also serve as UVs, so m_texture is stretched over the same range. Each editing method
 * changes the list and then calls SetVerticesDirty, which makes the UI rebuild the quads through
 * OnFillVBO.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[AddComponentMenu("UI/Colour Bars Image")]
public class PTColourBarsImage : MaskableGraphic 
{
#region SUBCLASS
    [System.Serializable]
    public class Split
    {
        [SerializeField]
        public float m_split;
        [SerializeField]
        public Color m_colour;

        public Split(float split, Color colour)
        {
            m_split = split;
            m_colour = colour;
        }
    }
#endregion

#region MEMBERS
    private bool m_updateRequired;
    bool m_canRefreshVertices;
#endregion

#region PUBLIC_MEMBERS
    public Texture m_texture;
    public List<Split> m_splits;
    public bool m_interpolate;
    public bool m_vertical;
#endregion

#region CONSTRUCTORS
    /// <summary>
    /// m_splits has no initializer, so it is null here; the defaults and m_canRefreshVertices are
    /// therefore set, and serialized split data replaces the list afterwards.
    /// </summary>
    protected PTColourBarsImage()
    {
        if (m_splits == null)
        {
            m_splits = new List<Split>();
            m_splits.Add(new Split(0.0f, Color.red));
            m_splits.Add(new Split(0.5f, Color.green));
            m_splits.Add(new Split(1.0f, Color.black));

            m_canRefreshVertices = true;
        }
    }
#endregion

#region PUBLIC_METHODS
    public override Texture mainTexture
    {
        get
        {
            return m_texture;
        }
    }
    protected override void OnFillVBO(List<UIVertex> vbo)
    {
        // Geometry is rebuilt on every fill; split edits mark it dirty.
        m_updateRequired = false;
        {

            // When set, the default rectangle from the base graphic is replaced entirely by the
            // band quads.
            if (m_canRefreshVertices)
            {
                vbo.Clear();

                UIVertex[] vert = null;

                if (m_vertical)
                {
                    vert = FillVertsVertical();
                }
                else
                {
                    vert = FillVertsHorizontal();
                }

                vbo.AddRange(vert);
            }
            else
            {
                base.OnFillVBO(vbo);
            }
        }
    }
    /// <summary>
    /// Splits n give n - 1 quads of four vertices each, and at least one split is needed. The quads
    /// are laid out from -width/2 to +width/2 around the local origin; e.g. splits 0, 0.5, 1 with
    /// width 200 give quads from -100 to 0 and from 0 to 100.
    /// </summary>
    UIVertex[] FillVertsHorizontal()
    {
        int splitCount = m_splits.Count - 1;
        int vertexCount = 4 * splitCount;

        UIVertex[] vert = new UIVertex[vertexCount];

        float posX = -rectTransform.sizeDelta.x * 0.5f;
        float halfY = rectTransform.sizeDelta.y * 0.5f;
        float posZ = this.transform.localPosition.z;

        int currentVertexIndex = 0;

        for (int i = 0; i < splitCount; ++i)
        {
            Color32 colour32 = m_splits[i].m_colour;
            float uvX = m_splits[i].m_split;

            //BOTTOM LEFT
            vert[currentVertexIndex].position.x = posX;
            vert[currentVertexIndex].position.y = -halfY;
            vert[currentVertexIndex].position.z = posZ;
            vert[currentVertexIndex].color = colour32;
            vert[currentVertexIndex].normal = -Vector3.forward;
            vert[currentVertexIndex].tangent = new Vector4(1, 0, 0, -1);
            vert[currentVertexIndex].uv0 = new Vector2(uvX, 0);
            ++currentVertexIndex;

            //TOP LEFT
            vert[currentVertexIndex].position.x = posX;
            vert[currentVertexIndex].position.y = halfY;
            vert[currentVertexIndex].position.z = posZ;
            vert[currentVertexIndex].color = colour32;
            vert[currentVertexIndex].normal = -Vector3.forward;
            vert[currentVertexIndex].tangent = new Vector4(1, 0, 0, -1);
            vert[currentVertexIndex].uv0 = new Vector2(uvX, 1);
            ++currentVertexIndex;

            // Each quad is as wide as the gap between consecutive splits, so the splits must
            // ascend, and the bands fill the rect only when they run from 0 to 1.
            posX += rectTransform.sizeDelta.x * (m_splits[i + 1].m_split - uvX);
            uvX = m_splits[i + 1].m_split;

            // The right edge takes the next colour, so the GPU blends across the band; otherwise
            // both edges keep the starting colour.
            if (m_interpolate)
            {
                colour32 = m_splits[i + 1].m_colour;
            }

            // TOP RIGHT
            vert[currentVertexIndex].position.x = posX;
            vert[currentVertexIndex].position.y = halfY;
            vert[currentVertexIndex].position.z = posZ;
            vert[currentVertexIndex].color = colour32;
            vert[currentVertexIndex].normal = -Vector3.forward;
            vert[currentVertexIndex].tangent = new Vector4(1, 0, 0, -1);
            vert[currentVertexIndex].uv0 = new Vector2(uvX, 1);
            ++currentVertexIndex;

            // BOTTOM RIGHT
            vert[currentVertexIndex].position.x = posX;
            vert[currentVertexIndex].position.y = -halfY;
            vert[currentVertexIndex].position.z = posZ;
            vert[currentVertexIndex].color = colour32;
            vert[currentVertexIndex].normal = -Vector3.forward;
            vert[currentVertexIndex].tangent = new Vector4(1, 0, 0, -1);
            vert[currentVertexIndex].uv0 = new Vector2(uvX, 0);
            ++currentVertexIndex;
        }

        return vert;
    }

    /// <summary>
    /// Mirrors FillVertsHorizontal with bands stacked bottom to top along the rect height, and the
    /// split positions used as the V coordinate.
    /// </summary>
    UIVertex[] FillVertsVertical()
    {
        int splitCount = m_splits.Count - 1;
        int vertexCount = 4 * splitCount;

        UIVertex[] vert = new UIVertex[vertexCount];

        float halfX = rectTransform.sizeDelta.x * 0.5f;
        float posY = -rectTransform.sizeDelta.y * 0.5f;
        float posZ = this.transform.localPosition.z;

        int currentVertexIndex = 0;

        for (int i = 0; i < splitCount; ++i)
        {
            Color32 colour32 = m_splits[i].m_colour;
            float uvY = m_splits[i].m_split;

            //BOTTOM LEFT
            vert[currentVertexIndex].position.x = -halfX;
            vert[currentVertexIndex].position.y = posY;
            vert[currentVertexIndex].position.z = posZ;
            vert[currentVertexIndex].color = colour32;
            vert[currentVertexIndex].normal = -Vector3.forward;
            vert[currentVertexIndex].tangent = new Vector4(1, 0, 0, -1);
            vert[currentVertexIndex].uv0 = new Vector2(0, uvY);
            ++currentVertexIndex;

            //BOTTOM RIGHT
            vert[currentVertexIndex].position.x = halfX;
            vert[currentVertexIndex].position.y = posY;
            vert[currentVertexIndex].position.z = posZ;
            vert[currentVertexIndex].color = colour32;
            vert[currentVertexIndex].normal = -Vector3.forward;
            vert[currentVertexIndex].tangent = new Vector4(1, 0, 0, -1);
            vert[currentVertexIndex].uv0 = new Vector2(1, uvY);
            ++currentVertexIndex;

            posY += rectTransform.sizeDelta.y * (m_splits[i + 1].m_split - uvY);
            uvY = m_splits[i + 1].m_split;

            if (m_interpolate)
            {
                colour32 = m_splits[i + 1].m_colour;
            }

            // TOP RIGHT
            vert[currentVertexIndex].position.x = halfX;
            vert[currentVertexIndex].position.y = posY;
            vert[currentVertexIndex].position.z = posZ;
            vert[currentVertexIndex].color = colour32;
            vert[currentVertexIndex].normal = -Vector3.forward;
            vert[currentVertexIndex].tangent = new Vector4(1, 0, 0, -1);
            vert[currentVertexIndex].uv0 = new Vector2(1, uvY);
            ++currentVertexIndex;

            // TOP LEFT
            vert[currentVertexIndex].position.x = -halfX;
            vert[currentVertexIndex].position.y = posY;
            vert[currentVertexIndex].position.z = posZ;
            vert[currentVertexIndex].color = colour32;
            vert[currentVertexIndex].normal = -Vector3.forward;
            vert[currentVertexIndex].tangent = new Vector4(1, 0, 0, -1);
            vert[currentVertexIndex].uv0 = new Vector2(0, uvY);
            ++currentVertexIndex;
        }

        return vert;
    }

    /// <summary>
    /// Sizes the rect to the texture's pixel size; without a texture the size is left alone.
    /// </summary>
    public override void SetNativeSize()
    {
        if (m_texture != null)
        {
            rectTransform.sizeDelta = new Vector2(m_texture.width, m_texture.height);
        }
    }

    /// <summary>
    /// Inserts a white split before the last entry, halfway between the second-to-last split and
    /// 1.0. For example, splits 0, 0.5, 1 become 0, 0.5, 0.75, 1. At least two splits are needed.
    /// </summary>
    public void AddSplit()
    {
        int index = m_splits.Count - 1;
        float pos = (1.0f + m_splits[index - 1].m_split) * 0.5f;
        m_splits.Insert(index, new Split(pos, Color.white));
        m_updateRequired = true;
        SetVerticesDirty();
    }

    /// <summary>
    /// The index is not checked; RemoveAt throws when it is out of range.
    /// </summary>
    public void DeleteSplit(int index)
    {
        m_splits.RemoveAt(index);
        m_updateRequired = true;
        SetVerticesDirty();
    }

    /// <summary>
    /// Spaces every split except the last evenly from 0, e.g. four splits become 0, 1/3, 2/3 with
    /// the last unchanged; the last split is expected to stay at 1.
    /// </summary>
    public void Distribute()
    {
        int count = m_splits.Count - 1;
        float inv = 1.0f / count;
        for (int i = 0; i < count; ++i)
        {
            m_splits[i].m_split = inv * i;
        }
        m_updateRequired = true;
        SetVerticesDirty();
    }

    /// <summary>
    /// Without interpolation the last colour is never drawn, so only the drawn colours are
    /// reversed, e.g. red, green, black becomes green, red, black.
    /// </summary>
    public void Reverse()
    {
        int count = m_splits.Count;

        if (!m_interpolate)
        {
            --count;
        }

        List<Color> colArr = new List<Color>();
        for (int i = 0; i < count; ++i)
        {
            colArr.Add(m_splits[i].m_colour);
        }
        colArr.Reverse();
        
        for (int i = 0; i < count; ++i)
        {
            m_splits[i].m_colour = colArr[i];
        }
        m_updateRequired = true;
        SetVerticesDirty();
    }

    /// <summary>
    /// The first and last splits cannot be moved; interior positions are neither clamped nor kept
    /// in order.
    /// </summary>
    public void SetSplit(int index, float position)
    {
        if (index > 0 && index < m_splits.Count - 1)
        {
            m_splits[index].m_split = position;
            m_updateRequired = true;
            SetVerticesDirty();
        }
    }
#endregion
}
