/*
 * On pool allocation resets a normalized timer, then each frame colours the material from the
 * gradient and returns the object to the pool once the timer passes 1.
 */
using UnityEngine;

public class ShieldImpactEffect : PTPoolable
{
	public Gradient ColorGrad = new Gradient();
	public float Duration = 0.3f;
	private float m_timer;

	private Renderer m_meshRenderer;

	public override void OnAllocFromPool ()
	{
		base.OnAllocFromPool ();

		m_timer = 0.0f;
		m_meshRenderer = GetComponent<Renderer>();
		UpdateMaterial();
	}

	void Update ()
	{
		UpdateMaterial();

		m_timer += Time.deltaTime / Duration;
		if(m_timer > 1.0f)
		{
			PTPoolManager.ReturnToPool(gameObject);
		}
	}

	void UpdateMaterial()
	{
		Color c = ColorGrad.Evaluate(m_timer);
		m_meshRenderer.material.SetColor("_Color",c);
	}
}
