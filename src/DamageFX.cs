/*
 * Drives damage visuals for an attackable: a shader damage level that rises as HP is lost, and
 * child DamageFXElement effects that switch on at HP thresholds. Init gathers the elements from
 * the hierarchy and applies the current HP at once. OnAttacked sets a new target level and wakes
 * the component, and Update eases the level toward that target, then disables itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageFX : MonoBehaviour
{
	public float MaxTextureDamageAmount = 0.6f; // This is at 0% hp.  Even if you drop down lower, this is the max possible amount

	AttackableObject m_attackable;
	AttackableObjectMaterials m_materials;
	List<DamageFXElement> m_elements = new List<DamageFXElement>();
	float m_damageValueTarget = 0f;
	float m_damageValue = 0f;
	bool m_forceUpdate = false;

	public void Init(AttackableObject atk, AttackableObjectMaterials mtls)
	{
		m_attackable = atk;
		m_materials = mtls;

		m_damageValueTarget = 0f;
		m_damageValue = 0f;

		m_elements.Clear();
		FindElementsRecursive(transform);
		for (int i = 0; i < m_elements.Count; i++)
		{
			m_elements[i].Init();
		}

		enabled = false;
		// Runs the HP check with no attack, so a unit that starts damaged gets its level and
		// effects straight away.
		OnAttacked(null);

		if (m_damageValueTarget > 0f)
		{
			// Set us to the existing amount
			m_damageValue = m_damageValueTarget;
			// Forced so that Update writes the level to the materials even though it already
			// equals the target.
			m_forceUpdate = true;
			Update();
		}
	}

	public void OnAttacked(AttackInfo atk)
	{
		m_materials.UseInstancedMaterials();

		float hpPercentage = m_attackable.GetHP() / m_attackable.GetInitialHP();

		// Skipped when HP is above its initial value.
		if (hpPercentage <= 1f)
		{
			// Update the "blood" texture amount
			float damageAmount = Mathf.Lerp(MaxTextureDamageAmount, 0f, hpPercentage);
			m_damageValueTarget = damageAmount;
			// Only increases wake Update, and Update only raises the level, so the displayed
			// damage never goes down.
			if (m_damageValueTarget > m_damageValue)
			{
				enabled = true;
			}

			// Fire off the fancy bits if we're at the correct HP
			for (int i = 0; i < m_elements.Count; i++)
			{
				if (hpPercentage <= 0f)
				{
					// We're dead, stop all the effects.
					m_elements[i].Stop();
				}
				else
				{
					m_elements[i].CheckForActivation(hpPercentage);
				}
			}
		}
	}

	void Update()
	{
		if (m_damageValueTarget > m_damageValue || m_forceUpdate)
		{
			m_forceUpdate = false;

			// Rises by 0.5 per second and clamps at the target; going from 0 to 0.3 takes 0.6
			// seconds.
			m_damageValue = Mathf.Min(m_damageValue + Time.deltaTime * 0.5f, m_damageValueTarget);

			m_materials.UseInstancedMaterials();
			List<Material> materials = m_materials.GetInstancedMaterials();
			for (int i = 0; i < materials.Count; i++)
			{
				materials[i].SetFloat("_DamageLevel", m_damageValue);
			}

			if (m_damageValue >= m_damageValueTarget)
			{
				enabled = false;
			}
		}
	}

	void FindElementsRecursive(Transform t)
	{
		DamageFXElement element = t.GetComponent<DamageFXElement>();
		if (element != null)
		{
			m_elements.Add(element);
		}

		for (int i = 0; i < t.childCount; i++)
		{
			FindElementsRecursive(t.GetChild(i));
		}
	}
}
