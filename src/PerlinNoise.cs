/*
 * Gives smooth, repeatable noise: a seeded table hashes each grid corner to one of four diagonal
 * gradients, and Noise blends their dot products with the point across the cell, eased by Fade.
 * The constructor fills the table once; Noise only reads it.
 */
using System;

//Two-dimensional gradient noise for the terrain; the same seed always gives the same world
public class PerlinNoise
{
    /// <summary>
    /// Shuffled 0..255 written twice, so lookups up to index 511 in Noise stay in range.
    /// </summary>
    private int[] permutation = new int[512];

    public PerlinNoise() : this(0)
    {
    }

    public PerlinNoise(int seed)
    {
        int[] p = new int[256];
        for (int i = 0; i < 256; i++)
        {
            p[i] = i;
        }
        System.Random random = new System.Random(seed);
        for (int i = 255; i > 0; i--)
        {
            int j = random.Next(i + 1);
            int t = p[i];
            p[i] = p[j];
            p[j] = t;
        }
        for (int i = 0; i < 512; i++)
        {
            permutation[i] = p[i & 255];
        }
    }

    //Noise at a point, between about -1 and 1; whole coordinates give 0
    public float Noise(float x, float y)
    {
        // The & 255 wraps the grid every 256 units; for x = -0.5, Floor gives -1, so xi = 255 and
        // xf = 0.5.
        int xi = (int)Math.Floor(x) & 255;
        int yi = (int)Math.Floor(y) & 255;
        float xf = x - (float)Math.Floor(x);
        float yf = y - (float)Math.Floor(y);
        float u = Fade(xf);
        float v = Fade(yf);

        int aa = permutation[permutation[xi] + yi];
        int ab = permutation[permutation[xi] + yi + 1];
        int ba = permutation[permutation[xi + 1] + yi];
        int bb = permutation[permutation[xi + 1] + yi + 1];

        float x1 = Lerp(Gradient(aa, xf, yf), Gradient(ba, xf - 1, yf), u);
        float x2 = Lerp(Gradient(ab, xf, yf - 1), Gradient(bb, xf - 1, yf - 1), u);
        return Lerp(x1, x2, v);
    }

    private static float Fade(float t)
    {
        // 6t^5 - 15t^4 + 10t^3: 0 at 0, 0.5 at 0.5, 1 at 1, with zero slope at both ends.
        return t * t * t * (t * (t * 6 - 15) + 10);
    }

    private static float Lerp(float a, float b, float t)
    {
        return a + t * (b - a);
    }

    private static float Gradient(int hash, float x, float y)
    {
        switch (hash & 3)
        {
            case 0: return x + y;
            case 1: return -x + y;
            case 2: return x - y;
            default: return -x - y;
        }
    }
}
