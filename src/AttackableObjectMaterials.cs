using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the renderers' original shared materials and one instanced copy per distinct source
/// material, so effects can be switched on and off without touching shared assets.
/// </summary>
public class AttackableObjectMaterials
{
	private Renderer[] 		m_Renderers = null;
	/// <summary>
	/// Indexed like m_Renderers; null slots are kept so restoring puts them back unchanged.
	/// </summary>
	private	Material[][]	m_OriginalMtls = null; // this includes all the originals, so any set to null stay null

	private List<Material>	m_SharedMaterials = new List<Material>(); // note we don't try to consolidate materials here - just use materials
	/// <summary>
	/// Parallel to m_SharedMaterials: index k in one matches index k in the other.
	/// </summary>
	private List<Material>	m_InstancedMaterials = new List<Material>();
	
	private bool			m_UsingInstancedMaterials = false;
	private bool			m_Initialised = false;

	public void Init( Renderer[] renderers, bool forceReinit = false )
	{
		if( forceReinit )
		{
			UseSharedMaterials();
			m_Initialised = false;
			m_UsingInstancedMaterials = false;
		}

		m_Renderers = renderers;

		// On re-init, the instanced copies are reset from their sources instead of being created
		// again.
		if( m_Initialised ) // don't allow double init to avoid issues with shared material setup
		{
			for( int i = 0; i < m_InstancedMaterials.Count; ++i )
			{
				m_InstancedMaterials[i].CopyPropertiesFromMaterial( m_SharedMaterials[i] );
				m_InstancedMaterials[i].shader = m_SharedMaterials[i].shader;
			}
		}
		else
		{
			m_SharedMaterials.Clear();
			m_InstancedMaterials.Clear();
			
			m_OriginalMtls = new Material[m_Renderers.Length][];
			
			for( int i = 0; i < m_Renderers.Length; ++i )
			{
				Renderer renderer = m_Renderers[i];
				
				if( renderer != null )
				{
					Material[] mtls = renderer.sharedMaterials;
					
					m_OriginalMtls[i] = mtls.Clone() as Material[];
					
					for( int j = 0; j < mtls.Length; ++j ) // go through the renderers materials
					{
						if( mtls[j] != null )
						{
							// if this material has not been copied yet, make a copy
							if( !m_SharedMaterials.Contains( mtls[j] ) )
							{
								// store as we havent copied this one yet 
								m_SharedMaterials.Add( mtls[j] );
								
								// make instanced material
								Material mtl = new Material( mtls[j] );
								
								// add to instance mtls
								m_InstancedMaterials.Add( mtl );
							}
						}
					}
				}
			}

			m_Initialised = true;
		}

		UseSharedMaterials();// by default we want to use the shared materials
	}

	public void UseSharedMaterials()
	{
		if( m_UsingInstancedMaterials )
		{
			for( int i = 0; i < m_Renderers.Length; ++i )
			{
				Renderer renderer = m_Renderers[i];
				
				if( renderer != null )
				{
					renderer.sharedMaterials = m_OriginalMtls[i];
				}
			}
			
			m_UsingInstancedMaterials = false;
		}
	}

	public void UseInstancedMaterials()
	{
		if( !m_UsingInstancedMaterials )
		{
			for( int i = 0; i < m_Renderers.Length; ++i )
			{
				Renderer renderer = m_Renderers[i];
				
				if( renderer != null )
				{
					Material[] originalMtls = m_OriginalMtls[i]; 	// original materials
					// renderer.sharedMaterials returns a new array of the current materials; the slots are then replaced
					// with the shared instanced copies.
					Material[] mtls = renderer.sharedMaterials; 			// array of current materials for this renderer
					
					// swapout shared materials with the appropriate instanced one
					for( int j = 0; j < mtls.Length; ++j )
					{
						if( originalMtls[j] != null )
						{
							for( int k = 0; k < m_SharedMaterials.Count; ++k )
							{
								if( m_SharedMaterials[k] == originalMtls[j] )
								{
									mtls[j] = m_InstancedMaterials[k];
									break;
								}
							}
						}
					}
					
					// this is the same as sharedMtls - but allows us to be consistent and use the array we previously got ( dont want to request two arrays )
					renderer.sharedMaterials = mtls;
				}
			}
		
			m_UsingInstancedMaterials = true;
		}
	}

	public List<Material> GetInstancedMaterials()
	{
		return m_InstancedMaterials;
	}

	public void SetShaderKeyword( string strKeyword, bool bEnable )
	{
		for( int i = 0; i < m_InstancedMaterials.Count; ++i )
		{
			if( bEnable )
			{
				m_InstancedMaterials[i].EnableKeyword( strKeyword );
			}
			else
			{
				m_InstancedMaterials[i].DisableKeyword( strKeyword );
			}
		}
	}

	public void SetShaderVariant( string strSuffix )
	{
		for( int i = 0; i < m_InstancedMaterials.Count; ++i )
		{
			string name = m_InstancedMaterials[i].shader.name;

			// if it's already been set to this then don't do a slow, grabbing shader lookup
			if( name.EndsWith( strSuffix ) ) continue;

			Shader variantShader = Shader.Find( name + strSuffix );

			if( variantShader != null )
			{
				m_InstancedMaterials[i].shader = variantShader;
			}
		}
	}

	public void SetFloat( string strParam, float fVal )
	{
		for( int i = 0; i < m_InstancedMaterials.Count; ++i )
		{
			m_InstancedMaterials[i].SetFloat( strParam, fVal );
		}
	}
}// class AttackableObjectMaterials
