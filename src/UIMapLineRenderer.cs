using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// UI graphic that draws a polyline as a textured strip whose V coordinate grows with length, so
/// the material can reveal it up to a fraction of that length.
/// </summary>
[RequireComponent (typeof (CanvasRenderer))]
public class UIMapLineRenderer : MaskableGraphic, IMaterialModifier
{
	public Texture m_Texture;
	
	public override Texture mainTexture
	{
		get { return m_Texture == null ? s_WhiteTexture : m_Texture; }
	}
	public Texture texture
	{
		get { return m_Texture; }

		set
		{
			if (m_Texture == value)
				return;
			
			m_Texture = value;
			SetVerticesDirty();
			SetMaterialDirty();
		}
	}

	public float m_width;
	public float m_vScale;

	protected List<Vector2> m_points = new List<Vector2>();
	public List<Vector2> points
	{
		get
		{
			return m_points;
		}
		set
		{
			m_points = value;
			SetVerticesDirty();
			SetMaterialDirty();
		}
	}

	protected List<Vector2> m_normals = new List<Vector2>();

	protected float m_revealPercentage = 0.5f;
	protected float m_maxV;

	private Material m_revealMaterial;
	private Material m_revealBase;

	protected override void Start()
	{
		base.Start();

		//If we attach this to a generic UI element, it will have points of 0 - 0. Add two points at 0,0 and 250,0
		if (m_points.Count <= 0)
		{
			m_points.Add(new Vector2(0,0));
			m_points.Add(new Vector2(250,0));
		}
	}

	//Call this to get a position along the line, based on a percentage of the line.
	//Note this is slow, so use it sparingly. Could be optimized by pre-calcing the distances.
	public Vector2 GetPositionOnLine(float percent)
	{
		int count = m_points.Count;
		
		//Find total length
		float totalLen = 0;
		for (int i = 1; i < count; ++i)
		{
			Vector2 a = m_points[i - 1];
			Vector2 b = m_points[i];
			
			totalLen += (b - a).magnitude;
		}
		
		//See where on the total length the percent puts us
		float percentLen = percent * totalLen;
		
		float checkLen = 0;
		for (int i = 1; i < count; ++i)
		{
			Vector2 a = m_points[i - 1];
			Vector2 b = m_points[i];
			
			float j = checkLen;
			checkLen += (b - a).magnitude;
			
			//We found it, lerp between a and b
			if (percentLen >= j && percentLen <= checkLen)
			{
				// A zero-length segment matching here divides by zero.
				float d = (percentLen - j) / (checkLen - j);
				return Vector2.Lerp(a, b, d);
			}
		}

		//Sometimes it can miss due to floating point error.
		//We'll just return the last point.
		if (m_points.Count > 0)
		{
			return m_points[m_points.Count - 1];
		}

		return Vector2.zero;
	}

	public Material GetModifiedMaterial(Material baseMaterial)
	{
		// Reveal is set in V units, for example a total V of 40 at 0.5 gives 20; the value comes
		// from the last vertex fill.
		if (m_revealMaterial == null || m_revealBase != baseMaterial)
		{
			DestroyRevealMaterial();
			m_revealMaterial = new Material(baseMaterial);
			m_revealMaterial.hideFlags = HideFlags.HideAndDontSave;
			m_revealBase = baseMaterial;
		}
		else
		{
			m_revealMaterial.CopyPropertiesFromMaterial(baseMaterial);
		}
		m_revealMaterial.SetFloat("_RevealV", m_maxV * m_revealPercentage);
		return m_revealMaterial;
	}

	private void DestroyRevealMaterial()
	{
		if (m_revealMaterial == null) return;
		if (Application.isPlaying) Destroy(m_revealMaterial);
		else DestroyImmediate(m_revealMaterial);
		m_revealMaterial = null;
		m_revealBase = null;
	}

	protected override void OnDestroy()
	{
		DestroyRevealMaterial();
		base.OnDestroy();
	}

	public void SetRevealPercentage(float percent)
	{
		if (percent != m_revealPercentage)
		{
			m_revealPercentage = percent;
			SetMaterialDirty();
		}
	}

	private void CalcNormals()
	{
		m_normals.Clear();
		if (m_points.Count <= 1) return;
		
		int numPnts = m_points.Count;

		for (int i = 0; i < numPnts; ++i)
		{
			// Clamping makes the first and last points use their own single segment direction,
			// since one of the two directions is zero.
			int prevIdx = Mathf.Clamp(i - 1, 0, numPnts - 1);
			int nextIdx = Mathf.Clamp(i + 1, 0, numPnts - 1);
			
			//Get the direction from the prev to the next point.
			Vector2 inDir = (m_points[i] - m_points[prevIdx]);
			Vector2 outDir = (m_points[nextIdx] - m_points[i]);
			
			//If its not 0, normalize it.
			if (inDir.SqrMagnitude() > 0) inDir.Normalize();
			if (outDir.SqrMagnitude() > 0) outDir.Normalize();
			
			//The bisector of the two lines is just the directions added together
			Vector2 bisectorNormal = inDir + outDir;
			bisectorNormal.Normalize();
			
			Vector2 n = new Vector2(-bisectorNormal.y, bisectorNormal.x);
			
			//Make it so the border drawn within the bounds, not cut off, 
			//by scaling the normals
			
			//We need the dot product between the incoming line and the 
			//bisector of the two lines.
			//We don't get any scaling for the start and end points
			
			if (i > 0 && i < m_points.Count - 1)
			{
				float dot = Vector2.Dot(inDir, bisectorNormal);

				// Dividing by the cosine keeps the strip width even at joints: a 90 degree turn
				// gives a dot of about 0.707 and scales the normal by about 1.414.
				if (dot > 0) n *= (1.0f / dot);
			}

			m_normals.Add(n);
		}
	}

	protected override void OnFillVBO(List<UIVertex> vbo)
	{
		Color32 vertexColor = Color.white;
		
		if (m_points.Count > 1)
		{
			CalcNormals();

			int count = m_points.Count;

			float v = 0;
			
			for (int i = 1; i < count; i++) 
			{
				Vector2 prev = m_points[i - 1];
				Vector2 cur = m_points[i];

				// Each side sits m_width from the line, so the full strip is twice m_width wide.
				Vector2 prevN = m_normals[i - 1] * m_width;
				Vector2 curN = m_normals[i] * m_width;

				//The next V value based on distance of these points
				float nextV = v + (cur - prev).magnitude * m_vScale;
				
				UIVertex v0 = UIVertex.simpleVert;
				UIVertex v1 = UIVertex.simpleVert;
				UIVertex v2 = UIVertex.simpleVert;
				UIVertex v3 = UIVertex.simpleVert;
				
				v0.position = prev + prevN;
				v1.position = cur + curN;
				v2.position = cur - curN;
				v3.position = prev - prevN;
				
				v0.uv0.x = 0;
				v1.uv0.x = 0;
				v2.uv0.x = 1;
				v3.uv0.x = 1;
				
				v0.uv0.y = v;
				v1.uv0.y = nextV;
				v2.uv0.y = nextV;
				v3.uv0.y = v;
				
				v0.color = vertexColor;
				v1.color = vertexColor;
				v2.color = vertexColor;
				v3.color = vertexColor;
				
				vbo.Add(v0);
				vbo.Add(v1);
				vbo.Add(v2);
				vbo.Add(v3);

				v = nextV;
			}

			// Stored for GetModifiedMaterial, so the material must be rebuilt after the vertices
			// for the reveal to match the new length.
			m_maxV = v;
		}
	}
}
