/*
 * A UI vertex effect draws a graphic m_iCount times, each copy shifted by one more step of
 * m_vOffset. Copies from index m_iLitCount onward are tinted by the unlit colour. Each property
 * setter marks the vertices dirty, so a change rebuilds the mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UnityEngine.UI
{
    [AddComponentMenu("UI/Effects/ReplicateImage", 14)]
    public class ReplicateImage : BaseVertexEffect
    {
        [SerializeField] bool m_centered = false;
        [SerializeField] private Color m_UnlitColor = new Color(1, 1f, 1, 0.5f);
        [SerializeField] Vector2 m_vOffset = new Vector2(64, 0);
        [SerializeField] int m_iCount = 2;
        [SerializeField] int m_iLitCount = 1;

        protected ReplicateImage()
        {
        }

        public Color unlitColor { get { return m_UnlitColor; } set { m_UnlitColor = value; if (graphic != null) graphic.SetVerticesDirty(); } }
        /// <summary>
        /// Clamps each axis to ±256, so (300, −10) becomes (256, −10). It skips the rebuild when
        /// the value is unchanged.
        /// </summary>
        public Vector2 offset { get { return m_vOffset; } set { if (value.x > 256) value.x = 256; if (value.x < -256) value.x = -256; if (value.y > 256) value.y = 256; if (value.y < -256) value.y = -256; if (m_vOffset == value) return; m_vOffset = value; if (graphic != null) graphic.SetVerticesDirty(); } }
        public int count { get { return m_iCount; } set { m_iCount = value; if (graphic != null) graphic.SetVerticesDirty(); } }
        public int litCount { get { return m_iLitCount; } set { m_iLitCount = value; if (graphic != null) graphic.SetVerticesDirty(); } }
        public bool centered { get { return m_centered; } set { m_centered = value; if (graphic != null) graphic.SetVerticesDirty(); } }

        /// <summary>
        /// Copies are appended after the originals, and copy i sits at start + offset·i. With
        /// centering, start = −0.5·offset·(count − 1): for count 3 and offset (64, 0), the original
        /// sits at −64 and the copies at 0 and 64. The originals are shifted last because the
        /// copies read their unshifted positions. Counts of 0 or 1 add no copies.
        /// </summary>
        protected void ReplicateVertices(List<UIVertex> verts)
        {
            UIVertex vert;
            int iVertCountOrig = verts.Count;
            int iVertCountNew = verts.Count * m_iCount;
            if (verts.Capacity < iVertCountNew)
            {
                verts.Capacity = iVertCountNew;
            }
            int iFirstDimmedIndex = m_iLitCount;
            Color32 col = m_UnlitColor;
            Vector2 vStartOffset = Vector2.zero;
            if (m_centered)
            {
                vStartOffset = -0.5f * m_vOffset * (m_iCount - 1);
            }
            for (int i = 1; i < m_iCount; ++i)
            {
                Vector2 vOffset = vStartOffset + m_vOffset * i;

                for (int j = 0; j < iVertCountOrig; ++j)
                {
                    vert = verts[j];
                    vert.position.x += vOffset.x;
                    vert.position.y += vOffset.y;
                    if (i >= iFirstDimmedIndex) // start adding unlit versions
                    {
                        // Each channel is scaled by the tint over 255, computed in uint so the
                        // product does not overflow a byte.
                        vert.color.r = (byte)(vert.color.r * (uint)col.r / 255);
                        vert.color.g = (byte)(vert.color.g * (uint)col.g / 255);
                        vert.color.b = (byte)(vert.color.b * (uint)col.b / 255);
                        vert.color.a = (byte)(vert.color.a * (uint)col.a / 255);
                    }
                    verts.Add(vert);
                }
            }
            // With a count of 0, the originals are left unshifted and untinted.
            if (m_iCount > 0)
            {
                for (int i = 0; i < iVertCountOrig; ++i)
                {
                    vert = verts[i];
                    vert.position.x += vStartOffset.x;
                    vert.position.y += vStartOffset.y;
                    // With a litCount of 0 there are no lit copies, so the originals are dimmed as
                    // well.
                    if (iFirstDimmedIndex == 0) // no lit copies, dim the originals too.
                    {
                        vert.color.r = (byte)(vert.color.r * (uint)col.r / 255);
                        vert.color.g = (byte)(vert.color.g * (uint)col.g / 255);
                        vert.color.b = (byte)(vert.color.b * (uint)col.b / 255);
                        vert.color.a = (byte)(vert.color.a * (uint)col.a / 255);
                    }
                    verts[i] = vert;
                }
            }
        }

        /// <summary>
        /// Leaves the vertices unchanged while the component is inactive.
        /// </summary>
        public override void ModifyVertices(List<UIVertex> verts)
        {
            if (!IsActive()) return;
            ReplicateVertices(verts);
        }
    }
}
