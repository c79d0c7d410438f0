/*
 * Draws a Pathing grid as a texture in a UI Image, one pixel per point. SetBoundingBox must run
 * first, because it makes the texture the other methods paint. Checker or UpdateAllPointColors
 * then set pixels and call ApplyPointUpdates, which uploads them so they appear. Pixel (i, j)
 * stands for the point i·pointDistance along x and j·pointDistance along z from the base corner.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An image of Pathing's grid, one pixel a point, coloured by the point's state.
/// </summary>
public class PathingDebugDisplay : MonoBehaviour
{
    [SerializeField] private Image image;

    private static readonly Color lightSquare = new Color(0.8f, 0.8f, 0.8f, 0.5f);
    private static readonly Color darkSquare = new Color(0.6f, 0.6f, 0.6f, 0.5f);
    private static readonly Color blockedColor = new Color(0.3f, 0.1f, 0.1f, 0.8f);
    private static readonly Color holeColor = new Color(0, 0, 0, 0.8f);
    private static readonly Color highlightedColor = new Color(0.2f, 0.5f, 1, 1);
    private static readonly Color orangeColor = new Color(1, 0.5f, 0, 1);
    private static readonly Color pinkColor = new Color(1, 0.4f, 0.8f, 1);

    private Texture2D texture;
    private float baseX;
    private float baseZ;

    /// <summary>
    /// Sizes the image to the grid whose first point lies at (x, z).
    /// </summary>
    public void SetBoundingBox(float x, float z, int xSize, int zSize)
    {
        baseX = x;
        baseZ = z;
        // Pixels map one to one onto points, and the image is sized to the point count, one UI
        // unit per point.
        texture = new Texture2D(xSize, zSize);
        image.sprite = Sprite.Create(texture, new Rect(0, 0, xSize, zSize), new Vector2(0.5f, 0.5f));
        ((RectTransform)transform).sizeDelta = new Vector2(xSize, zSize);
    }

    /// <summary>
    /// Paints every point in the checker of the level's blocks.
    /// </summary>
    public void Checker()
    {
        for (int i = 0; i < texture.width; i++)
        {
            for (int j = 0; j < texture.height; j++)
            {
                texture.SetPixel(i, j, CheckerColor(i, j));
            }
        }
        ApplyPointUpdates();
    }

    public void UpdateAllPointColors(PathingPoint[,] grid)
    {
        for (int i = 0; i < grid.GetLength(0); i++)
        {
            for (int j = 0; j < grid.GetLength(1); j++)
            {
                texture.SetPixel(i, j, PointColor(grid[i, j], i, j));
            }
        }
        ApplyPointUpdates();
    }

    /// <summary>
    /// Shows the pixels set so far.
    /// </summary>
    public void ApplyPointUpdates()
    {
        texture.Apply();
    }

    /// <summary>
    /// Marks take precedence in the order pink, orange, highlighted, blocked. A blocked hole is
    /// black, and any unmarked point falls back to the checker.
    /// </summary>
    private Color PointColor(PathingPoint pp, int i, int j)
    {
        if (pp.pink)
        {
            return pinkColor;
        }
        if (pp.orange)
        {
            return orangeColor;
        }
        if (pp.highlighted)
        {
            return highlightedColor;
        }
        if (pp.blocked)
        {
            return pp.hole ? holeColor : blockedColor;
        }
        return CheckerColor(i, j);
    }

    private Color CheckerColor(int i, int j)
    {
        // Blocks are two units wide and centred on even coordinates, so adding 1 and halving gives
        // the block index: world x 1.2 gives floor(1.1) = 1. An odd negative sum leaves remainder
        // -1, which still reads as dark.
        int blockX = Mathf.FloorToInt((baseX + i * Pathing.pointDistance + 1) / 2);
        int blockZ = Mathf.FloorToInt((baseZ + j * Pathing.pointDistance + 1) / 2);
        return (blockX + blockZ) % 2 == 0 ? lightSquare : darkSquare;
    }
}
