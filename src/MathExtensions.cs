/*
 * Static helpers for 2D vector angles, dropping or adding the z component, and long arithmetic.
 */
using UnityEngine;
using System;

public static class MathExtensions
{
    public static float Angle2D(Vector3 a, Vector3 b)
    {
        return VectorAngle2D (b - a);
    }

    public static long CeilToLong(double value)
    {
        // Rounds up first, so 2.1 becomes 3 and -2.1 becomes -2.
        return (long)Math.Ceiling (value);
    }

    public static Vector3 ClearZ (Vector3 v)
    {
        v.z = 0;
        return v;
    }

    public static long Max (long value1, long value2)
    {
        if (value1 < value2) {
            return value2;
        }

        return value1;
    }

    public static long Min (long value1, long value2)
    {
        if (value1 < value2) {
            return value1;
        }

        return value2;
    }

    public static Vector2 ToVector2(Vector3 v)
    {
        return new Vector2 (v.x, v.y);
    }

    public static Vector3 ToVector3(Vector2 v)
    {
        return new Vector3 (v.x, v.y);
    }

    /// <summary>
    /// The result lies in the range 0 to 2π. For example, (-1, 1) gives -π/4 + π = 3π/4, and (1,
    /// -1) gives -π/4 + 2π = 7π/4. With x = 0, the division yields infinity and so ±π/2, while (0,
    /// 0) gives NaN.
    /// </summary>
    public static float VectorAngle2D(Vector3 v)
    {
        float ang;
        ang = Mathf.Atan(v.y/v.x);

        if(v.x<0)
        {ang = ang + Mathf.PI;}
        else if(v.y<0)
        {ang = ang + 2*Mathf.PI;}
        return ang;
    }
}
