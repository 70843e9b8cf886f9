using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the knight's coloured textures for WargearManager. An item slot gets a texture of its
/// own: the item's diffuse map tinted by its primary, secondary and trim masks. Livery slots share
/// one atlas, each slot filling its item def's uvRect from the livery's maps: the base colour mask
/// (red primary, green secondary, the pattern blending secondary into the primary area) and the
/// trim mask. The source maps load from Resources and stay cached while in use.
/// </summary>
public class WargearTexturer
{
	private const int k_iLiveryTextureSize = 1024;

	private class CachedTexture
	{
		public Texture2D m_texture;
		public Color[] m_pixels;
		public bool m_bUsed;

		// Read once; the maps are sources only and never change.
		public Color[] GetPixels()
		{
			if (m_pixels == null)
			{
				m_pixels = m_texture.GetPixels();
			}
			return m_pixels;
		}
	}

	private WargearManager m_manager;
	private Dictionary<string, CachedTexture> m_cache = new Dictionary<string, CachedTexture>();
	private Dictionary<ItemSlot, Texture2D> m_slotTextures = new Dictionary<ItemSlot, Texture2D>();

	private Texture2D m_liveryTexture;
	private Color[] m_liveryPixels;
	private bool m_bLiveryUpdating;
	private List<WargearSlotState> m_liverySlotsUpdated = new List<WargearSlotState>();

	public WargearTexturer(WargearManager manager)
	{
		m_manager = manager;
	}

	/// <summary>
	/// Livery slots share the livery atlas; other slots have their own texture, null until built.
	/// </summary>
	public Texture2D GetTextureForSlot(ItemSlot slot)
	{
		WargearItemDef def = WargearDatabase.GetInstance().FindItemDef(slot);
		if (def.liveryItem)
		{
			return m_liveryTexture;
		}
		Texture2D tex = null;
		m_slotTextures.TryGetValue(slot, out tex);
		return tex;
	}

	// Cache -----------------------------------------------------------------------------------------

	public void MarkCachedTexturesAsUnused()
	{
		foreach (CachedTexture cached in m_cache.Values)
		{
			cached.m_bUsed = false;
		}
	}

	/// <summary>
	/// Drops the cached maps not used since the last MarkCachedTexturesAsUnused, or all of them.
	/// </summary>
	public void FlushUnusedTextures(bool bFlushAll)
	{
		List<string> toRemove = new List<string>();
		foreach (KeyValuePair<string, CachedTexture> entry in m_cache)
		{
			if (bFlushAll || !entry.Value.m_bUsed)
			{
				toRemove.Add(entry.Key);
			}
		}
		foreach (string key in toRemove)
		{
			m_cache.Remove(key);
		}
	}

	public void CacheTexturesForItem(WargearItem item)
	{
		CacheTexture(ItemTexturePath(item.m_DiffuseMapFileName));
		CacheTexture(ItemTexturePath(item.m_PrimaryMaskFileName));
		CacheTexture(ItemTexturePath(item.m_SecondaryMaskFileName));
		CacheTexture(ItemTexturePath(item.m_TrimMaskFileName));
	}

	public void CacheTexturesForLivery(KnightState knightState, WargearLiveryData livery)
	{
		if (livery == null)
		{
			return;
		}
		CacheTexture(LiveryTexturePath(livery.m_diffuseMapFileName));
		CacheTexture(LiveryTexturePath(livery.m_baseColMaskFileName));
		CacheTexture(LiveryTexturePath(livery.m_trimMaskFileName));

		WargearTextureListEntry pattern = livery.GetPattern(knightState.CurrentPattern);
		WargearTextureListEntry layout = livery.GetPatternLayout(knightState.CurrentPatternLayout);
		if (pattern != null)
		{
			CacheTexture(LiveryTexturePath(pattern.m_textureFileName));
		}
		if (layout != null)
		{
			CacheTexture(LiveryTexturePath(layout.m_textureFileName));
		}
	}

	private CachedTexture CacheTexture(string path)
	{
		if (path == null)
		{
			return null;
		}
		CachedTexture cached = null;
		if (!m_cache.TryGetValue(path, out cached))
		{
			cached = new CachedTexture();
			cached.m_texture = Resources.Load(path, typeof(Texture2D)) as Texture2D;
			m_cache.Add(path, cached);
		}
		cached.m_bUsed = true;
		return cached;
	}

	private static string ItemTexturePath(string fileName)
	{
		return string.IsNullOrEmpty(fileName) ? null : WargearDatabase.GetWargearItemTextureBaseResourcePath() + "/" + fileName;
	}

	private static string LiveryTexturePath(string fileName)
	{
		return string.IsNullOrEmpty(fileName) ? null : WargearDatabase.GetWargearLiveryResourceFileName(fileName);
	}

	// Item textures ---------------------------------------------------------------------------------

	/// <summary>
	/// Rebuilds the slot's texture from its item's maps and sets it on the slot's material. An
	/// unpainted item keeps the diffuse colours.
	/// </summary>
	public void UpdateItemTexture(KnightState knightState, WargearSlotState slotState)
	{
		WargearItem item = (slotState.m_loadedPrefab != null) ? slotState.m_loadedPrefab.GetComponent<WargearItem>() : null;
		if (item == null)
		{
			return;
		}
		CachedTexture diffuse = CacheTexture(ItemTexturePath(item.m_DiffuseMapFileName));

		int width = diffuse.m_texture.width;
		int height = diffuse.m_texture.height;
		Color[] pixels = (Color[])diffuse.GetPixels().Clone();

		if (slotState.m_paintState != ItemPaintState.Unpainted)
		{
			Color primary, secondary, trim;
			GetSlotColors(knightState, slotState, out primary, out secondary, out trim);
			Tint(pixels, CacheTexture(ItemTexturePath(item.m_PrimaryMaskFileName)), width, height, primary);
			Tint(pixels, CacheTexture(ItemTexturePath(item.m_SecondaryMaskFileName)), width, height, secondary);
			Tint(pixels, CacheTexture(ItemTexturePath(item.m_TrimMaskFileName)), width, height, trim);
		}

		Texture2D result = null;
		m_slotTextures.TryGetValue(slotState.m_slot, out result);
		if (result == null || result.width != width || result.height != height)
		{
			result = new Texture2D(width, height);
			result.name = "WargearSlot_" + slotState.m_slot;
			m_slotTextures[slotState.m_slot] = result;
		}
		result.SetPixels(pixels);
		result.Apply();

		if (slotState.m_instancedMtl != null)
		{
			slotState.m_instancedMtl.SetTexture("_MainTex", result);
		}
	}

	/// <summary>
	/// Multiplies each pixel towards the colour as far as the mask's red channel says. A mask of
	/// another size than the diffuse map is sampled at the matching place.
	/// </summary>
	private static void Tint(Color[] pixels, CachedTexture mask, int width, int height, Color color)
	{
		if (mask == null)
		{
			return;
		}
		Color[] maskPixels = mask.GetPixels();
		for (int y = 0; y < height; ++y)
		{
			for (int x = 0; x < width; ++x)
			{
				float amount = Sample(maskPixels, mask.m_texture.width, mask.m_texture.height, x, y, width, height).r;
				int i = y * width + x;
				Color tinted = pixels[i] * Color.Lerp(Color.white, color, amount);
				tinted.a = pixels[i].a;
				pixels[i] = tinted;
			}
		}
	}

	// Livery atlas ----------------------------------------------------------------------------------

	public void BeginLiveryTextureUpdate()
	{
		if (m_liveryTexture == null)
		{
			m_liveryTexture = new Texture2D(k_iLiveryTextureSize, k_iLiveryTextureSize);
			m_liveryTexture.name = "WargearLivery";
			m_liveryPixels = new Color[k_iLiveryTextureSize * k_iLiveryTextureSize];
		}
		m_bLiveryUpdating = true;
		m_liverySlotsUpdated.Clear();
	}

	/// <summary>
	/// Fills the slot's rectangle of the atlas (its item def's uvRect, in atlas pixels) from the
	/// slot's livery.
	/// </summary>
	public void UpdateLiveryTextureRegion(KnightState knightState, WargearSlotState slotState)
	{
		WargearLiveryData livery = slotState.m_livery;
		if (!m_bLiveryUpdating || livery == null)
		{
			return;
		}
		CachedTexture diffuse = CacheTexture(LiveryTexturePath(livery.m_diffuseMapFileName));
		CachedTexture baseMask = CacheTexture(LiveryTexturePath(livery.m_baseColMaskFileName));
		CachedTexture trimMask = CacheTexture(LiveryTexturePath(livery.m_trimMaskFileName));
		WargearTextureListEntry pattern = livery.GetPattern(knightState.CurrentPattern);
		WargearTextureListEntry layout = livery.GetPatternLayout(knightState.CurrentPatternLayout);
		CachedTexture patternTex = (pattern != null) ? CacheTexture(LiveryTexturePath(pattern.m_textureFileName)) : null;
		CachedTexture layoutTex = (layout != null) ? CacheTexture(LiveryTexturePath(layout.m_textureFileName)) : null;

		bool bPainted = slotState.m_paintState != ItemPaintState.Unpainted;
		Color primary, secondary, trim;
		GetSlotColors(knightState, slotState, out primary, out secondary, out trim);

		Color[] diffusePixels = diffuse.GetPixels();
		Color[] basePixels = (baseMask != null) ? baseMask.GetPixels() : null;
		Color[] trimPixels = (trimMask != null) ? trimMask.GetPixels() : null;
		Color[] patternPixels = (patternTex != null) ? patternTex.GetPixels() : null;
		Color[] layoutPixels = (layoutTex != null) ? layoutTex.GetPixels() : null;

		int size = k_iLiveryTextureSize;
		Rect rect = slotState.m_itemDef.uvRect;
		int xMin = Mathf.Clamp((int)rect.x, 0, size);
		int yMin = Mathf.Clamp((int)rect.y, 0, size);
		int xMax = Mathf.Clamp((int)(rect.x + rect.width), 0, size);
		int yMax = Mathf.Clamp((int)(rect.y + rect.height), 0, size);

		for (int y = yMin; y < yMax; ++y)
		{
			for (int x = xMin; x < xMax; ++x)
			{
				Color pixel = Sample(diffusePixels, diffuse.m_texture.width, diffuse.m_texture.height, x, y, size, size);
				if (bPainted)
				{
					Color baseAmount = (basePixels != null) ? Sample(basePixels, baseMask.m_texture.width, baseMask.m_texture.height, x, y, size, size) : Color.black;
					float patternAmount = (patternPixels != null) ? Sample(patternPixels, patternTex.m_texture.width, patternTex.m_texture.height, x, y, size, size).r : 0f;
					if (layoutPixels != null)
					{
						patternAmount *= Sample(layoutPixels, layoutTex.m_texture.width, layoutTex.m_texture.height, x, y, size, size).r;
					}
					Color primaryArea = Color.Lerp(primary, secondary, patternAmount);
					Color tint = Color.Lerp(Color.white, primaryArea, baseAmount.r) * Color.Lerp(Color.white, secondary, baseAmount.g);
					if (trimPixels != null)
					{
						tint *= Color.Lerp(Color.white, trim, Sample(trimPixels, trimMask.m_texture.width, trimMask.m_texture.height, x, y, size, size).r);
					}
					float alpha = pixel.a;
					pixel *= tint;
					pixel.a = alpha;
				}
				m_liveryPixels[y * size + x] = pixel;
			}
		}
		m_liverySlotsUpdated.Add(slotState);
	}

	/// <summary>
	/// Applies the atlas and sets it on the materials of the slots filled since Begin.
	/// </summary>
	public void EndLiveryTextureUpdate()
	{
		if (!m_bLiveryUpdating)
		{
			return;
		}
		m_liveryTexture.SetPixels(m_liveryPixels);
		m_liveryTexture.Apply();
		m_bLiveryUpdating = false;

		foreach (WargearSlotState slotState in m_liverySlotsUpdated)
		{
			if (slotState.m_instancedMtl != null)
			{
				slotState.m_instancedMtl.SetTexture("_MainTex", m_liveryTexture);
			}
		}
		m_liverySlotsUpdated.Clear();
	}

	// Helpers ---------------------------------------------------------------------------------------

	/// <summary>
	/// The slot's colours: a special livery's own, else the knight's slot and trim colours. A
	/// colour not in the palette leaves the pixels as they are (white).
	/// </summary>
	private static void GetSlotColors(KnightState knightState, WargearSlotState slotState, out Color primary, out Color secondary, out Color trim)
	{
		string primaryID, secondaryID, trimID;
		if (slotState.m_paintState == ItemPaintState.SpecialLivery && slotState.m_livery != null)
		{
			primaryID = slotState.m_livery.m_primaryCol;
			secondaryID = slotState.m_livery.m_secondaryCol;
			trimID = slotState.m_livery.m_trimCol;
		}
		else
		{
			KnightStateSlot stateSlot = knightState.GetSlot(slotState.m_slot);
			primaryID = (stateSlot != null) ? stateSlot.PrimaryColor : string.Empty;
			secondaryID = (stateSlot != null) ? stateSlot.SecondaryColor : string.Empty;
			trimID = knightState.CurrentTrimColor;
		}
		primary = GetColor(WargearColorUsage.Primary, primaryID);
		secondary = GetColor(WargearColorUsage.Secondary, secondaryID);
		trim = GetColor(WargearColorUsage.Trim, trimID);
	}

	private static Color GetColor(WargearColorUsage usage, string colorID)
	{
		WargearColor color = WargearDatabase.GetInstance().GetWargearColor(usage, colorID);
		return (color != null) ? color.m_uiColor : Color.white;
	}

	/// <summary>
	/// The source pixel at the place of (x, y) in a target of the given size.
	/// </summary>
	private static Color Sample(Color[] source, int sourceWidth, int sourceHeight, int x, int y, int targetWidth, int targetHeight)
	{
		if (source == null || source.Length == 0 || sourceWidth <= 0 || sourceHeight <= 0)
		{
			return Color.white;
		}
		int sx = Mathf.Min(x * sourceWidth / targetWidth, sourceWidth - 1);
		int sy = Mathf.Min(y * sourceHeight / targetHeight, sourceHeight - 1);
		int index = sy * sourceWidth + sx;
		return (index < source.Length) ? source[index] : Color.white;
	}
}
