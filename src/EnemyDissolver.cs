/*
 * An empty component whose only member is an empty public constructor.
 */
using UnityEngine;

public class EnemyDissolver : MonoBehaviour
{
    public EnemyDissolver ()
    {
    }
}
