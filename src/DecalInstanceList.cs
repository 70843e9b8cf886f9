/*
 * Groups the live decals that share one material and builds the index buffer for that material's
 * submesh. DecalManager adds instances through AddDecal, removes expired ones each frame through
 * Update, and calls ReallocIndexData after laying out vertices, so the indices point at this
 * list's block of four vertices per decal.
 */
using System.Collections.Generic;
using UnityEngine;

public class DecalInstanceList
{
	public DecalInstanceList( Material m )
    {
        m_Mtl = m;
    }

    public bool Update( float fDecalTimer, float fTimeStep )
    {
        bool bDirty = false;

        int iCount = m_Instances.Count;

        // Walks backwards so that RemoveAt does not shift entries not yet visited; a decal is
        // dropped once the timer passes its despawn time.
        for( int i = iCount-1; i >= 0; -- i )
        {
            if( fDecalTimer > m_Instances[i].fDespawnTime )
            {
                m_Instances.RemoveAt( i );
                bDirty = true;
            }
        }

        return bDirty;
    }

    /// <summary>
    /// Decal i in this list uses vertices iFirstVert+4i through iFirstVert+4i+3.
    /// </summary>
    public void ReallocIndexData( int iFirstVert, int iNumDecals )
    {
        int iCurNumIndices = m_aIndices != null ? (m_aIndices.Length) : 0;
        int iDesiredNumIndices = iNumDecals * 6;
        int iDesiredNumDecals = iCurNumIndices;

        // Capacity grows in 384-index steps: 70 decals need 420 indices, giving (420/384+1)*384 =
        // 768.
        if( iDesiredNumIndices > iCurNumIndices )
        {
            // Grow buffers to fit the required data.
            iDesiredNumDecals = (iDesiredNumIndices / k_iIndexResizeIncrement + 1) * k_iIndexResizeIncrement;
        }

        // Shrinks by one step per call, and only when more than a full step is spare.
        if( iCurNumIndices > (iDesiredNumIndices + k_iIndexResizeIncrement) )
        {
            // Shrink was there's too much excess buffer.
            iDesiredNumDecals = iCurNumIndices - k_iIndexResizeIncrement;
        }
        
        iDesiredNumDecals = Mathf.Max( iDesiredNumDecals, k_iIndexResizeIncrement );

        if( iDesiredNumDecals != iCurNumIndices )
        {
            m_aIndices = new int[iDesiredNumDecals];
        }

        int iIdx = 0;
        int iCurVert = iFirstVert;

        // Each quad becomes triangles (0,1,2) and (0,2,3) of its four corners.
        for( int i = 0; i < iNumDecals; ++ i )
        {
            m_aIndices[iIdx+0] = iCurVert + 0;
            m_aIndices[iIdx+1] = iCurVert + 1;
            m_aIndices[iIdx+2] = iCurVert + 2;
            m_aIndices[iIdx+3] = iCurVert + 0;
            m_aIndices[iIdx+4] = iCurVert + 2;
            m_aIndices[iIdx+5] = iCurVert + 3;

            iIdx += 6;
            iCurVert += 4;
        }

        // Trailing entries become 0, forming zero-area triangles that draw nothing.
        for( int i = iIdx; i < m_aIndices.Length; ++ i )
        {
            m_aIndices[i] = 0;
        }
    }

    /// <summary>
    /// The new instance is not stored; it is drawn only after AddDecal.
    /// </summary>
    public DecalInstance CreateDecal()
    {
        DecalInstance di = new DecalInstance();

        return di;
    }

    public void AddDecal( DecalInstance di )
    {
        m_Instances.Add( di );
    }

    public Material                 m_Mtl;
    public int[]                    m_aIndices;
    public List<DecalInstance>      m_Instances = new List<DecalInstance>();

    const int                       k_iIndexResizeIncrement = 384;
}
