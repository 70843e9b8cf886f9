/*
 * Gives read-only access to a patrol level's inspector-assigned start spline and its entrance and
 * exit marker objects.
 */
using UnityEngine;

public class PatrolGamePlay : MonoBehaviour
{
    [SerializeField] private GameSpline     m_startSpline;
    [SerializeField] private GameObject     m_exitMarker;
    [SerializeField] private GameObject     m_entranceMarker;
    
    public PatrolGamePlay()
    {
    }
    
    public GameSpline StartSpline
    {
        get { return m_startSpline; }
    }
    
    public GameObject ExitMarker
    {
        get { return m_exitMarker; }
    }
    
    
    public GameObject EntranceMarker
    {
        get { return m_entranceMarker; }
    }
}
