// Stand-in for GameSparks (the game's server SDK): GameSparksUnity, the component that hosts the connection.
// No server is there, so it connects to nothing.
using UnityEngine;

public class GameSparksUnity : MonoBehaviour
{
}
