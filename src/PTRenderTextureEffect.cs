/*
 * Base for effects that turn one RenderTexture into another: Awake calls the overridable SetUp,
 * and subclasses supply Process and fill m_outputTexture.
 */
using UnityEngine;

public class PTRenderTextureEffect : MonoBehaviour {
	[SerializeField] protected Material 	m_effectMtl;

	protected RenderTexture	m_outputTexture;
	[SerializeField] protected int m_width  = 256;
	[SerializeField] protected int m_height = 128;

	// Use this for initialization
	void Awake () {
		SetUp();
	}

    protected virtual void SetUp()
	{
	}
    
    public virtual void Process( RenderTexture src, RenderTexture dest )
    {
	}
    
	public virtual RenderTexture GetOutputTexture()
    {
        return m_outputTexture;
    }
}
