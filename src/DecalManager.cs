/*
 * Places textured quads on collider surfaces and draws all of them as one dynamic mesh, with one
 * submesh per material. Start registers the singleton, maps type names to types and gives each
 * type the list for its material. SpawnDecal builds a randomly spun and sized quad and keeps it
 * only if every corner lies on the collider. Update advances a shared decal clock, drops expired
 * decals and rebuilds the whole mesh only when something changed. The lists' order fixes both the
 * renderer's material order and each list's vertex and submesh position.
 */
using System.Collections.Generic;
using UnityEngine;

public class DecalManager : MonoBehaviour
{
    /// <summary>
    /// Returns false until Start has set the singleton, or when the type name is unknown or the
    /// quad does not fit the collider.
    /// </summary>
    public static bool SpawnDecal( string strTypeName, Vector3 vPos, Vector3 vNormal, Collider col )
    {
        if( s_Instance == null )
            return false;

        return s_Instance.CreateDecal( strTypeName, vPos, vNormal, col );
    }

    public static bool SpawnDecal( string strTypeName, Vector3 vPos, Vector3 vNormal, float fMaxRange )
    {
        if( s_Instance == null )
            return false;

        RaycastHit rHit;

        // Casts from vPos against the normal, up to fMaxRange, on the decal layer mask; the hit
        // point, hit normal and hit collider replace the inputs.
        if( !Physics.Raycast( vPos, -vNormal, out rHit, fMaxRange, LayerHelper.DecalLayerMask() ) )
            return false;

        return s_Instance.CreateDecal( strTypeName, rHit.point, rHit.normal, rHit.collider );
    }

	public DecalType[]              DecalTypes;

	static DecalManager             s_Instance;
	const int                       k_iVertexResizeIncrement = 64;
    Mesh                            m_Mesh;
    MeshFilter                      m_Filter;
    MeshRenderer                    m_Renderer;
    bool                            m_bDirty = false;
    float                           m_fDecalTimer = 0.0f;
    Dictionary<string, DecalType>   m_DecalDict = new Dictionary<string, DecalType>();
    List<DecalInstanceList>         m_DecalLists = new List<DecalInstanceList>();
    Vector3[]                       m_aVerts = null;
    Vector2[]                       m_aUVs = null;
    Vector2[]                       m_aUV2s = null;
    Color32[]                       m_aColors = null;
	
	void Start()
	{
		// Both SpawnDecal overloads depend on this being set; before Start they do nothing and
		// return false.
		s_Instance = this;

        foreach( DecalType type in DecalTypes )
        {
            type.m_targetList = GetInstanceList( type.Mtl );
            // Dictionary.Add throws if two types share a Name.
            m_DecalDict.Add( type.Name, type );
        }

        m_Mesh = new Mesh();
        m_Mesh.MarkDynamic();

        m_Filter = gameObject.AddComponent<MeshFilter>();
        m_Renderer = gameObject.AddComponent<MeshRenderer>();

        m_Filter.mesh = m_Mesh;
        
        // Material i belongs to submesh i, matching the order of m_DecalLists used in BuildMesh.
        Material[] amtl = new Material[m_DecalLists.Count];
        for( int i = 0; i < m_DecalLists.Count; ++ i )
        {
            amtl[i] = m_DecalLists[i].m_Mtl;
        }
        m_Renderer.materials = amtl;
	}

    bool CreateDecal( string strTypeName, Vector3 vPos, Vector3 vNormal, Collider col )
    {
        DecalType type = null;

        if( !m_DecalDict.TryGetValue( strTypeName, out type ) )
            return false;

        DecalInstance inst = type.m_targetList.CreateDecal();

        // LookRotation points local Z along the normal, so this random spin about Z rotates the
        // quad within the surface plane.
        Quaternion qSpin = Quaternion.Euler( 0, 0, Random.Range( 0.0f, 360.0f ) );
        Quaternion qRot = Quaternion.LookRotation( vNormal ) * qSpin;
        Matrix4x4 mtx = Matrix4x4.TRS( vPos, qRot, Vector3.one );
        inst.fSpawnTime = m_fDecalTimer;
        // Lifetime is varied by up to 25 percent: Lifetime 5 gives 3.75 to 6.25 seconds on the
        // decal clock.
        inst.fDespawnTime = m_fDecalTimer + type.Lifetime * Random.Range( 0.75f, 1.25f );
        inst.decalType = type;

        // SizeVariance 0.2 scales both sides by a single factor between 0.8 and 1.2.
        float fSize = Random.Range( 1.0f - type.SizeVariance, 1.0f + type.SizeVariance );
        float fHalfWid = fSize * type.Width * 0.5f;
        float fHalfHgt = fSize * type.Height * 0.5f;

        inst.avCorners[0] = mtx.MultiplyPoint3x4( new Vector3( -fHalfWid, -fHalfHgt, 0.0f ) );
        inst.avCorners[1] = mtx.MultiplyPoint3x4( new Vector3(  fHalfWid, -fHalfHgt, 0.0f ) );
        inst.avCorners[2] = mtx.MultiplyPoint3x4( new Vector3(  fHalfWid,  fHalfHgt, 0.0f ) );
        inst.avCorners[3] = mtx.MultiplyPoint3x4( new Vector3( -fHalfWid,  fHalfHgt, 0.0f ) );

        bool bSuccess = true;
        RaycastHit rInfo;

        // For a 1 by 1 decal the ray is 0.05 long and starts 0.025 above each corner, so a corner
        // counts only if the collider's surface lies within that short span around it.
        float fRayLength = (type.Width + type.Height) * 0.025f;
        Vector3 vNormalRayOffset = vNormal * fRayLength * 0.5f;

        for( int i = 0; i < 4; ++ i )
        {
            Ray rDecalRay = new Ray( inst.avCorners[i] + vNormalRayOffset, -vNormal );

            // A single missed corner rejects the whole decal, keeping quads from hanging over
            // edges.
            if( !col.Raycast( rDecalRay, out rInfo, fRayLength ) )
                bSuccess = false;
        }

        if( bSuccess )
        {
            type.m_targetList.AddDecal( inst );
            m_bDirty = true;
        }

        return bSuccess;
    }

	/// <summary>
	/// m_fDecalTimer is the clock on which spawn and despawn times are stored; it advances only
	/// while this component updates.
	/// </summary>
	void Update()
	{
        float fTimeStep = Time.deltaTime;

        m_fDecalTimer += fTimeStep;

        for( int i = 0; i < m_DecalLists.Count; ++ i )
        {
            m_bDirty |= m_DecalLists[i].Update( m_fDecalTimer, fTimeStep );
        }

        // Publishes the same clock that the per-vertex UV2 times are measured on.
        Shader.SetGlobalFloat( "_DecalTimer", m_fDecalTimer );

        // The mesh is rebuilt only after an expiry or a newly added decal.
        if( m_bDirty )
        {
            BuildMesh();
            m_bDirty = false;
        }
	}

    /// <summary>
    /// Rebuilds vertex data for every live decal, list by list in m_DecalLists order, then rebuilds
    /// each list's indices over those vertices.
    /// </summary>
    void BuildMesh()
    {
        int iTotalDecalCount = 0;

        for( int i = 0; i < m_DecalLists.Count; ++ i )
            iTotalDecalCount += m_DecalLists[i].m_Instances.Count;

        // Returns true only when new arrays were allocated, which triggers the tail clearing
        // below.
        bool bReallocedVertices = ReallocVertexData( iTotalDecalCount );

        int iVertIdx = 0;

        for( int iList = 0; iList < m_DecalLists.Count; ++ iList )
        {
            int iNumDecalInstances = m_DecalLists[iList].m_Instances.Count;

            for( int i = 0; i < iNumDecalInstances; ++ i )
            {
                DecalInstance inst = m_DecalLists[iList].m_Instances[i];
                DecalType type = inst.decalType;

                m_aVerts[iVertIdx + 0] = inst.avCorners[0];
                m_aVerts[iVertIdx + 1] = inst.avCorners[1];
                m_aVerts[iVertIdx + 2] = inst.avCorners[2];
                m_aVerts[iVertIdx + 3] = inst.avCorners[3];

                m_aUVs[iVertIdx + 0].Set( type.U0, type.V0 );
                m_aUVs[iVertIdx + 1].Set( type.U1, type.V0 );
                m_aUVs[iVertIdx + 2].Set( type.U1, type.V1 );
                m_aUVs[iVertIdx + 3].Set( type.U0, type.V1 );

                // UV2 carries despawn time in x and spawn time in y, or -1 in y when the type does
                // not fade in.
                float fSpawnTime = type.FadeIn ? inst.fSpawnTime : -1.0f;

                m_aUV2s[iVertIdx + 0].Set( inst.fDespawnTime, fSpawnTime );
                m_aUV2s[iVertIdx + 1].Set( inst.fDespawnTime, fSpawnTime );
                m_aUV2s[iVertIdx + 2].Set( inst.fDespawnTime, fSpawnTime );
                m_aUV2s[iVertIdx + 3].Set( inst.fDespawnTime, fSpawnTime );

                Color32 color = new Color32( 255, 255, 255, 255 );
                m_aColors[iVertIdx + 0] = color;
                m_aColors[iVertIdx + 1] = color;
                m_aColors[iVertIdx + 2] = color;
                m_aColors[iVertIdx + 3] = color;

                iVertIdx += 4;
            }
        }

        // Without reallocation the tail may still hold data from earlier decals, but no index
        // refers to it, since trailing indices are 0.
        if( bReallocedVertices )
        {
            // Create degenertate tris beyond the end of what we filled to force
            // verts to zero for better clustering for the vertex cache.
            Color32 degenerateColor = new Color32( 0, 0, 0, 0 );

            for( int i = iVertIdx; i < m_aVerts.Length; ++ i )
            {
                m_aVerts[i] = Vector3.zero;
                m_aUVs[i] = Vector3.zero;
                m_aUV2s[i] = Vector3.zero;
                m_aColors[i] = degenerateColor;
            }
        }
        
        // NOTE: Clearout and resetting the verts and UVs before index buffer building avoids problems with the
        // check for max vert count on a Mesh in SetTriangles() / SetIndices().
        m_Mesh.Clear();
        m_Mesh.vertices = m_aVerts;
        m_Mesh.uv = m_aUVs;
        m_Mesh.uv2 = m_aUV2s;
        m_Mesh.colors32 = m_aColors;

        // One submesh per list, matching the renderer's materials from Start.
        m_Mesh.subMeshCount = m_DecalLists.Count;

        int iStartVert = 0;

        for( int iList = 0; iList < m_DecalLists.Count; ++ iList )
        {
            int iNumDecalInstances = m_DecalLists[iList].m_Instances.Count;
            // iStartVert counts decals, so the list's first vertex is iStartVert*4: with 3 decals
            // in list 0, list 1 starts at vertex 12.
            m_DecalLists[iList].ReallocIndexData( iStartVert * 4, iNumDecalInstances );
            m_Mesh.SetTriangles( m_DecalLists[iList].m_aIndices, iList );

            iStartVert += iNumDecalInstances;
        }

        m_Mesh.RecalculateBounds();
    }

    bool ReallocVertexData( int iNumDecals )
    {
        // Capacity is counted in decals, four vertices each.
        int iCurNumDecals = m_aVerts != null ? (m_aVerts.Length >> 2) : 0;
        int iDesiredNumDecals = iCurNumDecals;

        // 70 decals against a capacity of 64 give (70/64+1)*64 = 128 decals, or 512 vertices.
        if( iNumDecals > iCurNumDecals )
        {
            // Grow buffers to fit the required data.
            iDesiredNumDecals = (iNumDecals / k_iVertexResizeIncrement + 1) * k_iVertexResizeIncrement;
        }

        // Shrinks by one step per call, and only when more than 64 decals of room are spare:
        // capacity 192 with 100 needed becomes 128.
        if( iCurNumDecals > ( iNumDecals + k_iVertexResizeIncrement ) )
        {
            // Shrink was there's too much excess buffer.
            iDesiredNumDecals = iCurNumDecals - k_iVertexResizeIncrement;
        }
        
        // The 64-decal minimum applies only when the size changes.
        if( iDesiredNumDecals != iCurNumDecals )
        {
            iDesiredNumDecals = Mathf.Max( iDesiredNumDecals, k_iVertexResizeIncrement );
            int iDesiredNumVerts = iDesiredNumDecals * 4;

            m_aVerts = new Vector3[iDesiredNumVerts];
            m_aUVs = new Vector2[iDesiredNumVerts];
            m_aUV2s = new Vector2[iDesiredNumVerts];
            m_aColors = new Color32[iDesiredNumVerts];

            return true;
        }

        return false;
    }

    /// <summary>
    /// Types sharing a material share one list and so one submesh; the list is created on first
    /// use.
    /// </summary>
    DecalInstanceList GetInstanceList( Material m )
    {
        for( int i = 0; i < m_DecalLists.Count; ++ i )
        {
            if( m_DecalLists[i].m_Mtl == m )
                return m_DecalLists[i];
        }

        DecalInstanceList list = new DecalInstanceList( m );
        m_DecalLists.Add( list );
        return list;
    }
}
