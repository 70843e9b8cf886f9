// Stand-in for the Unity engine's LayerMask: a bit mask of the 32 layers, with a table of the
// layer names: the engine's built-in ones and those the game names. An unknown name is -1.
using System;

namespace UnityEngine
{
	[Serializable]
	public partial struct LayerMask
	{
		int m_Mask;

		static readonly string[] s_LayerNames = BuildLayerNames();

		static string[] BuildLayerNames()
		{
			string[] names = new string[32];
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
			names[8] = "Hitbox - SmallHumanoid";
			names[9] = "Hitbox - FriendlySmallHumanoid";
			names[10] = "Hitbox - Vehicle";
			names[11] = "Hitbox - FriendlyVehicle";
			names[12] = "UI - Main";
			names[13] = "Player";
			names[14] = "Shield";
			names[15] = "Scenery";
			names[16] = "Corpse";
			names[17] = "StaticEnv";
			names[18] = "WeaponSelect";
			names[19] = "HUD";
			return names;
		}

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

		public static implicit operator LayerMask(int intVal)
		{
			LayerMask mask;
			mask.m_Mask = intVal;
			return mask;
		}

		public static int NameToLayer(string layerName)
		{
			if (layerName == null) return -1;
			return Array.IndexOf(s_LayerNames, layerName);
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			if (layerNames == null) return mask;
			foreach (string name in layerNames)
			{
				int layer = NameToLayer(name);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
