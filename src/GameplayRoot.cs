/*
 * Holds a gameplay section's starting spline and two identifier strings set in the inspector.
 */
using UnityEngine;

public class GameplayRoot : MonoBehaviour 
{
	public GameSpline	StartGameSpline;
	public string		EnvID;
	public string		GameplayID;
}
