/*
 * Each method returns a Vector2 or Vector3 with one component replaced. Vectors are structs passed
 * by value, so the caller's vector is unchanged and the result must be assigned back, e.g. pos =
 * pos.SetY(0f).
 */
using UnityEngine;

public static class PTExtensionMethods
{
    public static Vector2 SetX(this Vector2 vector, float newX)
    {
        vector.x = newX;
        return vector;
    }
    public static Vector2 SetY(this Vector2 vector, float newY)
    {
        vector.y = newY;
        return vector;
    }
    public static Vector3 SetX(this Vector3 vector, float newX)
    {
        vector.x = newX;
        return vector;
    }
    public static Vector3 SetY(this Vector3 vector, float newY)
    {
        vector.y = newY;
        return vector;
    }
    public static Vector3 SetZ(this Vector3 vector, float newZ)
    {
        vector.z = newZ;
        return vector;
    }
}
