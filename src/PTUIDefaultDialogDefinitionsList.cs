/*
 * Holds an inspector-assigned array of dialog definitions and returns one by index; an
 * out-of-range index throws as array indexing does.
 */
using UnityEngine;


public class PTUIDefaultDialogDefinitionsList : MonoBehaviour
{
	[SerializeField] private PTUIDialogDefinition[] m_dialogDefinitionList;

	public PTUIDialogDefinition GetDefinition( int index )
	{
		return m_dialogDefinitionList[index];
	}
}
