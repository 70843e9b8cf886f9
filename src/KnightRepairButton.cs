/*
 * Shows the player's structural integrity as a fill and an inverted fill, coloured by threshold
 * band, and updated every frame. When integrity is in the lowest band, a border fades in and
 * pulses in that band's colour. When integrity leaves the lowest band, the border fades out.
 */
using UnityEngine;
using UnityEngine.UI;

public class KnightRepairButton : MonoBehaviour
{
	[SerializeField] private Image m_borderBG;
	[SerializeField] private Image m_border;
	[SerializeField] private Image m_fill;
	[SerializeField] private Image m_invertedFill;
	/// <summary>
	/// Thresholds pair with m_colours by index. The last colour needs no threshold, so this array
	/// needs at least one fewer entry than m_colours.
	/// </summary>
	[SerializeField] private float[] m_divisions;
	[SerializeField] private Color[] m_colours;

	private PTValueTweener m_inOutAlpha = new PTValueTweener(4, false, false);
	private PTValueTweener m_pulse = new PTValueTweener(8, true, true);

	private void Start()
	{
		m_inOutAlpha.Reset();
		m_pulse.Start();

		UpdateWarning();
	}

	private void Update()
	{
		UpdateWarning();
	}

	private void UpdateWarning()
	{
		float structuralIntegrity = GameData.GetInstance().GetPlayerData().GetStructuralIntegrity();

		m_fill.fillAmount = structuralIntegrity;
		m_invertedFill.fillAmount = 1.0f - structuralIntegrity;

		int i;
		// Picks the first colour whose threshold is above the integrity, with the last colour as
		// the fallback. For example, with thresholds {0.25, 0.5} and three colours, an integrity
		// of 0.4 picks index 1. The inverted fill uses the same colour at 0.4 alpha.
		for (i = 0; i < m_colours.Length; i++)
		{
			if (i == m_colours.Length - 1 || structuralIntegrity < m_divisions[i])
			{
				m_fill.color = m_colours[i];
				Color invertedColor = m_colours[i];
				invertedColor.a = 0.4f;
				m_invertedFill.color = invertedColor;
				break;
			}
		}

		// Index 0 means the lowest band, so the border fades in; any other band fades it out.
		if (i == 0)
		{
			m_inOutAlpha.Forward();
		}
		else
		{
			m_inOutAlpha.Backward();
		}

		m_inOutAlpha.Update(false);
		m_pulse.Update(false);

		UpdateBorderAlpha(m_inOutAlpha.GetValue(), m_pulse.GetValue());
	}

	private void UpdateBorderAlpha(float alpha, float pulse)
	{
		if (alpha == 0.0f)
		{
			m_borderBG.gameObject.SetActive(false);
		}
		else
		{
			// The border colour is the lowest band's colour with each channel raised by up to 0.2
			// times the pulse and capped at 1. For example, red 0.9 with a pulse of 1 becomes 1.0.
			// The fade value sets the alpha, and the border is deactivated once that alpha reaches
			// exactly 0.
			Color col = m_colours[0];
			Color newCol = col;
			newCol.r = Mathf.Min(col.r + (pulse * 0.2f), 1.0f);
			newCol.g = Mathf.Min(col.g + (pulse * 0.2f), 1.0f);
			newCol.b = Mathf.Min(col.b + (pulse * 0.2f), 1.0f);
			newCol.a = alpha;
			m_borderBG.color = newCol;
			m_border.color = newCol;
			m_borderBG.gameObject.SetActive(true);
		}
	}

	public void RepairKnight()
	{
		// The repair dialog is looked up by its listed name and queued with a blurred background.
		UIDialog_RepairKnight repairKnightDialog = (UIDialog_RepairKnight)PTUIDialogManager.GetListedDialog("UIDialog_RepairKnight");
		PTUIDialogManager.QueueDialog(repairKnightDialog, PTUIDialogManager.BackgroundMode.Blur, 0);
	}
}
