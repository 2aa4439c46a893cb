/*
 * Adds an extension returning a Vector2 with both components made non-negative.
 */
using UnityEngine;


public static class Vector2Extensions
{
    public static Vector2 Abs(this Vector2 vector)
    {
        return new Vector2(Mathf.Abs(vector.x), Mathf.Abs(vector.y));
    }

}
