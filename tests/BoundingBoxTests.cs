/*
 * Checks a BoundingBox from (0,0,0) to (1,2,1): that Contains counts points on its faces, that
 * Intersects needs overlap on every axis, and the order and length check of GetCorners.
 */
using System;
using UnityEngine;
using Xunit;

public class BoundingBoxTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test starts from this same box.
    /// </summary>
    BoundingBox box = new BoundingBox(new Vector3(0, 0, 0), new Vector3(1, 2, 1));

    [Fact]
    public void ContainsIncludesTheFaces()
    {
        Assert.True(box.Contains(new Vector3(1, 2, 0)));
        Assert.False(box.Contains(new Vector3(0.5f, 2.1f, 0.5f)));
    }

    [Fact]
    public void IntersectsNeedsOverlapOnEveryAxis()
    {
        // The boxes meet only at the corner (1,2,1), and that still counts as intersecting, so the
        // bounds are inclusive.
        Assert.True(box.Intersects(new BoundingBox(new Vector3(1, 2, 1), new Vector3(3, 3, 3))));
        // Y spans 0 to 2 and 3 to 4 leave a gap, so there is no overlap although x and z match
        // exactly.
        Assert.False(box.Intersects(new BoundingBox(new Vector3(0, 3, 0), new Vector3(1, 4, 1))));
        Assert.False(box.Intersects(new BoundingBox(new Vector3(0, 0, 2), new Vector3(1, 2, 3))));
    }

    [Fact]
    public void CornersAreTheEightCombinations()
    {
        Vector3[] corners = new Vector3[8];
        box.GetCorners(corners);
        Assert.Equal(box.GetCorners(), corners);
        Assert.Equal(new Vector3(0, 2, 1), corners[0]);
        Assert.Equal(new Vector3(0, 0, 0), corners[7]);
        // An array of seven must throw instead of being partly filled.
        Assert.Throws<ArgumentOutOfRangeException>(() => box.GetCorners(new Vector3[7]));
    }
}
