using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Each fragment is one triangle stored in static lists that all fragments share. The constructor
/// appends three vertices, UVs copied from their starting x and y, and three indices; Move, Rotate
/// and Update then edit those vertices in place. A fragment finds its vertices only through mIndex,
/// which comes from the vertex count at construction, so the three caches must be filled and
/// cleared together to keep slots aligned.
/// </summary>
public class Fragment
{
    public static List<Vector3> verticeCache = new List<Vector3>();
    public static List<Vector2> uvCache = new List<Vector2>();
    public static List<int> indexCache = new List<int>();
    private int mIndex;
    public Vector3 center
    {
        get
        {
            // The centroid of the three vertices in x and y; z is dropped.
            float x = (verticeCache[mIndex * 3].x + verticeCache[mIndex* 3 + 1].x + verticeCache[mIndex * 3 + 2].x) / 3f;
            float y = (verticeCache[mIndex * 3].y + verticeCache[mIndex* 3 + 1].y + verticeCache[mIndex * 3 + 2].y) / 3f;
            return new Vector3(x, y, 0f);
        }
    }
    public Vector3 velocity;
    public float gravity = 1f;
    public float rotateVelocity;
    public float alpha;
    public float alphaAttenuation;
    public float friction;
    public float rotateFriction;
    public Fragment(Vector3 v0, Vector3 v1, Vector3 v2)
    {
        // With six vertices already cached, mIndex is 2, so this triangle uses slots 6-8 and adds
        // the indices 6, 8, 7.
        mIndex = verticeCache.Count/3;
        verticeCache.Add(v0);
        verticeCache.Add(v1);
        verticeCache.Add(v2);

        uvCache.Add(new Vector2(v0.x, v0.y));
        uvCache.Add(new Vector2(v1.x, v1.y));
        uvCache.Add(new Vector2(v2.x, v2.y));

        indexCache.Add(mIndex * 3);
        indexCache.Add(mIndex * 3 + 2);
        indexCache.Add(mIndex * 3 + 1);
    }

    public void Rotate(float delta)
    {
        Vector3 c = center;
        for (int i = mIndex * 3; i < mIndex * 3 + 3; i ++)
        {
            // Turns each vertex about the centroid by delta radians; every rewritten vertex gets z
            // 0.
            float x = c.x + (verticeCache[i].x - c.x) * Mathf.Cos(delta) - (verticeCache[i].y - c.y) * Mathf.Sin(delta);
            float y = c.y + (verticeCache[i].x - c.x) * Mathf.Sin(delta) + (verticeCache[i].y - c.y) * Mathf.Cos(delta);
            verticeCache[i] = new Vector3(x, y);
        }
    }

    public void Move(Vector3 delta)
    {
        for (int i = mIndex * 3; i < mIndex * 3 + 3; i++)
        {
            verticeCache[i] = new Vector3(verticeCache[i].x + delta.x, verticeCache[i].y + delta.y);
        }
    }

    public void Init()
	{
	}
	
	public void Update(float timeDelta)
	{
        // Velocity is scaled by friction and time first, then gravity pulls down by gravity units
        // per second, and finally the spin is applied.
        Move(velocity * timeDelta * friction);
		Move(new Vector3(0f, -gravity * timeDelta, 0f));
		Rotate(timeDelta * rotateVelocity);
	}

}
