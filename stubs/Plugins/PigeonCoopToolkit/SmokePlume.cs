// Stand-in for Pigeon Coop Toolkit's trails: SmokePlume, a plain component that draws nothing.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
	public class SmokePlume : MonoBehaviour
	{
	}
}
