// Stands in for the UnityOctree plug-in's BoundsOctree<T>: objects stored with their bounds, found by a ray.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds objects with their bounds. This stand-in keeps them in one plain list: GetColliding tests
/// every entry with Bounds.IntersectRay, which gives the same objects as the octree's node walk.
/// The constructor's sizes shape only the real octree's nodes, so they are not kept.
/// </summary>
public class BoundsOctree<T>
{
    private List<T> mObjects = new List<T>();
    private List<Bounds> mBounds = new List<Bounds>();

    public BoundsOctree(float initialWorldSize, Vector3 initialWorldPos, float minNodeSize, float loosenessVal)
    {
    }

    public void Add(T obj, Bounds objBounds)
    {
        mObjects.Add(obj);
        mBounds.Add(objBounds);
    }

    /// <summary>
    /// Adds to collidingWith every object whose bounds checkRay meets within maxDistance of its
    /// origin (a ray starting inside the bounds meets them at once), in the order they were added.
    /// </summary>
    public void GetColliding(List<T> collidingWith, Ray checkRay, float maxDistance)
    {
        for (int i = 0; i < mObjects.Count; i++)
        {
            float distance;
            if (mBounds[i].IntersectRay(checkRay, out distance) && distance <= maxDistance)
            {
                collidingWith.Add(mObjects[i]);
            }
        }
    }
}
