/*
 * Holds one placed decal: its type, world-space quad corners, and spawn and despawn times.
 */
using UnityEngine;

public class DecalInstance
{
    public DecalInstance()
    {
    }

    public DecalType        decalType;
    public float            fSpawnTime;
    public float            fDespawnTime;
    public Vector3[]        avCorners = new Vector3[4];
}
