/*
 * Pairs a sprite with a key colour. The implicit conversion lets a UISpriteInfo be passed anywhere
 * a Sprite is expected.
 */
using System;
using System.Security;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UIButtonStates = System.Collections.Generic.Dictionary<UnityEngine.Color, UnityEngine.GameObject>;

using TMPro;

[Serializable]
public class UISpriteInfo
{
	public Sprite Sprite;
	public Color KeyColour;
	public static implicit operator Sprite(UISpriteInfo uisi)	{ return uisi.Sprite; }
};
