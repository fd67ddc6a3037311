/*
 * Random helpers. Int and float ranges wrap UnityEngine.Random. Next and the long ranges draw from
 * one shared System.Random or from a generator the caller passes in. The vector methods give
 * random points inside or on circles and spheres.
 */
using System;
using UnityEngine;

public class MyRandom : MonoBehaviour
{
    /// <summary>
    /// The int overload excludes max, so Range(0, 3) returns 0, 1 or 2.
    /// </summary>
    public static int Range(int min, int max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    /// <summary>
    /// The float overload can return max itself.
    /// </summary>
    public static float Range(float min, float max)
    {
        return UnityEngine.Random.Range(min, max);
    }

    // One generator for every call: generators made in the same millisecond would share a seed.
    static System.Random shared = new System.Random();

	public int Next(int Min, int Max)
	{
		//NextIntは0<=指定値未満であり、MaxにはMax+1としてください。
		return shared.Next(Min,Max);
	}

    /// <summary>
    /// Needs max above min, since max - min is the divisor. The remainder of 8 random bytes read as
    /// a long is made non-negative, then shifted by min. Example: min 10, max 20 and a raw value of
    /// -37 give -7, then 7, so the result is 17.
    /// </summary>
    public static long Range(long min, long max, System.Random random)
    {
        byte[] buf = new byte[8];
        random.NextBytes(buf);
        long longRand = BitConverter.ToInt64(buf, 0);

        return (Math.Abs(longRand % (max - min)) + min);
    }

    /// <summary>
    /// Rounding makes both 0 and max possible; example: 0.96 × 10 = 9.6, which rounds to 10.
    /// </summary>
    public static long Range(long max)
    {
        return (long)Math.Round(shared.NextDouble() * max);
    }

    public static Vector2 Circle(float radius)
    {
        // A random direction from the unit circle is scaled by a uniform length from 0 to radius.
        Vector2 vec = UnityEngine.Random.insideUnitCircle;
        vec.Normalize();
        vec *= UnityEngine.Random.Range(0, radius);

        return vec;
    }

    public static Vector3 Sphere(float radius)
    {
        Vector3 vec = UnityEngine.Random.insideUnitSphere;
        vec.Normalize();
        vec *= UnityEngine.Random.Range(0, radius);
        
        return vec;
    }

    public static Vector2 CircleCircumference(float radius)
    {
        // The sine is used as x and the cosine as y; the vector already has length 1 before
        // scaling by radius.
        float angle = UnityEngine.Random.Range(0, Mathf.PI * 2);
        return new Vector2(Mathf.Sin(angle), Mathf.Cos(angle)).normalized * radius;
    }

    public static Vector3 SphereCircumference(float radius)
    {
        // Scaling the normalized vector by radius places the point on the sphere's surface.
        Vector3 vec = UnityEngine.Random.insideUnitSphere;
        vec.Normalize();
        vec *= radius;

        return vec;
    }
}
