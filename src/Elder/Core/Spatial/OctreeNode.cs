/*
 * Stores items in a sparse octree. Insert descends into the octant holding the given position and
 * creates child nodes on demand. It stops once half a node's diagonal is no longer above minSize,
 * then adds the item to that node's list. Each Query overload appends the items of every node
 * whose bounds meet a box, frustum or sphere, and skips the subtree of any node that misses.
 * Children always lie inside their parent, which makes that skip sound.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace Elder.Core.Spatial
{
internal class OctreeNode<T>
{
    protected BoundingBox bounds;
    /// <summary>
    /// The eight slots are allocated on the first split, and a slot stays null until an item lands
    /// in that octant.
    /// </summary>
    protected OctreeNode<T>[] children;
    protected List<T> items;

        private OctreeNode() { }
        public Vector3 GetCenter() { return bounds.Min + (bounds.Max - bounds.Min) * .5f; }
        public Vector3 GetSize() { return bounds.Max - bounds.Min; }
        /// <summary>
        /// Looks only at this node's own list, not at its children.
        /// </summary>
        public bool IsEmpty() { return items == null || items.Count == 0; }

        public void Insert(ref Vector3 position, ref T item, float minSize)
    {
        // Bit 0 marks the upper X half, bit 1 the upper Y half and bit 2 the upper Z half; a
        // coordinate equal to the center goes to the lower half. With center (0, 0, 0), position
        // (1, -1, 1) gives index 5.
        var index = 0;
        var center = GetCenter();
        if (position.X > center.X)
        {
            index |= 1;
        }
        if (position.Y > center.Y)
        {
            index |= 2;
        }
        if (position.Z > center.Z)
        {
            index |= 4;
        }

        var halfSize = GetSize() * .5f;
        // Half the diagonal is compared: an 8-unit cube has halfSize (4, 4, 4) with length about
        // 6.93, so with minSize 5 it splits, and its 4-unit children, at about 3.46, keep the
        // items.
        if (halfSize.Length() > minSize)
        {
            if (children == null)
            {
                children = new OctreeNode<T>[8];
            }
            if (children[index] == null)
            {
                var childBounds = new BoundingBox();
                childBounds.Min = bounds.Min;
                if ((index & 1) != 0)
                {
                    childBounds.Min.X += halfSize.X;
                }
                if ((index & 2) != 0)
                {
                    childBounds.Min.Y += halfSize.Y;
                }
                if ((index & 4) != 0)
                {
                    childBounds.Min.Z += halfSize.Z;
                }
                childBounds.Max = childBounds.Min + halfSize;

                var child = new OctreeNode<T>();
                child.bounds = childBounds;
                children[index] = child;
            }
            children[index].Insert(ref position, ref item, minSize);
            return;
        }

        if (items == null)
        {
            items = new List<T>();
        }
        items.Add(item);
    }

    public void Query(ref BoundingBox box, List<T> result)
    {
        // Whole nodes are selected, so an item can come back even if its position lies outside the
        // query volume, and result is appended to, never cleared.
        if (bounds.Intersects(box))
        {
            if (items != null)
            {
                result.AddRange(items);
            }
            if (children != null)
            {
                for (var i = 0; i < 8; i++)
                {
                    if (children[i] != null)
                    {
                        children[i].Query(ref box, result);
                    }
                }
            }
        }
    }

    public void Query(ref BoundingFrustum frustum, List<T> result)
    {
        if (bounds.Intersects(frustum))
        {
            if (items != null)
            {
                result.AddRange(items);
            }
            if (children != null)
            {
                for (var i = 0; i < 8; i++)
                {
                    if (children[i] != null)
                    {
                        children[i].Query(ref frustum, result);
                    }
                }
            }
        }
    }



    public void Query(ref BoundingSphere sphere, List<T> result)
    {
        if (bounds.Intersects(sphere))
        {
            if (items != null)
            {
                result.AddRange(items);
            }
            if (children != null)
            {
                for (var i = 0; i < 8; i++)
                {
                    if (children[i] != null)
                    {
                        children[i].Query(ref sphere, result);
                    }
                }
            }
        }
    }

    protected virtual void Rebuild()
    {
    }
}
}
