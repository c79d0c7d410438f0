using BlendableTextureExtensions;
using UnityEngine;

/// <summary>
/// A block of the Terrain layer. Its texture is a grid of tiles (texture x along world x, texture y along world z)
/// whose edge and corner tiles are mixed with the neighbouring grounds, so that two kinds of ground meet smoothly.
/// </summary>
public class TerrainObject : LevelLayerObject, BlendableTexture
{
    private const int tileCount = 3;
    private const int tileSize = 8;
    /// <summary>
    /// How much more an overriding ground weighs in a mix than the ground it overrides.
    /// </summary>
    private const float overrideWeight = 3f;

    private static readonly Direction8.Direction[] directions = {
        Direction8.Direction.Up, Direction8.Direction.Down, Direction8.Direction.Left, Direction8.Direction.Right,
        Direction8.Direction.UpLeft, Direction8.Direction.UpRight, Direction8.Direction.DownLeft, Direction8.Direction.DownRight
    };

    /// <summary>
    /// The colour of the placeholder art.
    /// </summary>
    [SerializeField]
    private Color groundColor;

    /// <summary>
    /// A ground of higher priority overrides this one where they meet.
    /// </summary>
    [SerializeField]
    private int blendPriority;

    [SerializeField]
    private MeshRenderer meshRenderer;

    private BlendableTexture[] neighbors = new BlendableTexture[directions.Length];

    /// <summary>
    /// Finds the neighbouring terrain blocks in the level and lays the unblended tiles.
    /// </summary>
    public void PrepareForBlending(Level level)
    {
        foreach (Direction8.Direction dir in directions)
        {
            LevelLayerObject neighbor;
            level.layers[(int)Level.Layer.Terrain].TryGetValue(key + Offset(dir), out neighbor);
            neighbors[(int)dir] = neighbor as TerrainObject;
        }
        for (int i = 0; i < tileCount; i++)
        {
            for (int j = 0; j < tileCount; j++)
            {
                ApplyTextureTile(GetTextureTile(i, j), i, j);
            }
        }
    }

    /// <summary>
    /// Mixes every edge and corner tile with the neighbours' tiles, each weighing more the nearer the pixel lies to it.
    /// </summary>
    public void BlendTexture()
    {
        for (int i = 0; i < tileCount; i++)
        {
            for (int j = 0; j < tileCount; j++)
            {
                if (i == tileCount / 2 && j == tileCount / 2)
                {
                    continue;
                }
                Color[,] tile = GetTextureTile(i, j);
                float[,] weights = new float[tileSize, tileSize];
                foreach (Direction8.Direction dir in directions)
                {
                    if (!this.HasMatchingTile(dir) && !this.HasBlendingTile(dir))
                    {
                        continue;
                    }
                    BlendableTexture neighbor = GetNeighbor(dir);
                    float strength = this.HasOverridingTile(dir) ? overrideWeight : (neighbor.IsOverriddenBy(this) ? 1f / overrideWeight : 1f);
                    Color[,] neighborTile = neighbor.GetTextureTile(i, j);
                    Vector3Int offset = Offset(dir);
                    for (int x = 0; x < tileSize; x++)
                    {
                        for (int y = 0; y < tileSize; y++)
                        {
                            float weight = strength * Proximity(i * tileSize + x + 0.5f, offset.x / 2) * Proximity(j * tileSize + y + 0.5f, offset.z / 2);
                            tile[x, y] += neighborTile[x, y] * weight;
                            weights[x, y] += weight;
                        }
                    }
                }
                for (int x = 0; x < tileSize; x++)
                {
                    for (int y = 0; y < tileSize; y++)
                    {
                        tile[x, y] /= 1f + weights[x, y];
                    }
                }
                ApplyTextureTile(tile, i, j);
            }
        }
        GetTexture().Apply();
    }

    /// <summary>
    /// How near a pixel coordinate lies to the side given by step (-1 low, 1 high, 0 along the whole side): 1 on the edge, 0 a tile in.
    /// </summary>
    private static float Proximity(float coordinate, int step)
    {
        if (step == 0)
        {
            return 1f;
        }
        float distance = step > 0 ? tileCount * tileSize - coordinate : coordinate;
        return Mathf.Clamp01(1f - distance / tileSize);
    }

    private static Vector3Int Offset(Direction8.Direction dir)
    {
        Direction8.Direction horizontal = Direction8.GetComponent(dir, Direction8.Axis.Horizontal);
        Direction8.Direction vertical = Direction8.GetComponent(dir, Direction8.Axis.Vertical);
        return new Vector3Int(horizontal == Direction8.Direction.Right ? 2 : (horizontal == Direction8.Direction.Left ? -2 : 0), 0,
            vertical == Direction8.Direction.Up ? 2 : (vertical == Direction8.Direction.Down ? -2 : 0));
    }

    /// <summary>
    /// The block's texture, kept in the renderer's property block; made on first use.
    /// </summary>
    private Texture2D GetTexture()
    {
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        meshRenderer.GetPropertyBlock(block);
        Texture2D texture = block.GetTexture("_MainTex") as Texture2D;
        if (texture == null)
        {
            texture = new Texture2D(tileCount * tileSize, tileCount * tileSize);
            block.SetTexture("_MainTex", texture);
            meshRenderer.SetPropertyBlock(block);
        }
        return texture;
    }

    public void ApplyTextureTile(Color[,] newTexture, int i, int j)
    {
        Texture2D texture = GetTexture();
        for (int x = 0; x < tileSize; x++)
        {
            for (int y = 0; y < tileSize; y++)
            {
                texture.SetPixel(i * tileSize + x, j * tileSize + y, newTexture[x, y]);
            }
        }
    }

    /// <summary>
    /// The unblended art of a tile: blank placeholder art of the ground's colour.
    /// </summary>
    public Color[,] GetTextureTile(int i, int j)
    {
        Color[,] tile = new Color[tileSize, tileSize];
        for (int x = 0; x < tileSize; x++)
        {
            for (int y = 0; y < tileSize; y++)
            {
                tile[x, y] = groundColor;
            }
        }
        return tile;
    }

    public bool MatchesWith(BlendableTexture other)
    {
        return other.GetTextureID() == GetTextureID();
    }

    public bool BlendsWith(BlendableTexture other)
    {
        return other is TerrainObject && !MatchesWith(other);
    }

    public bool IsOverriddenBy(BlendableTexture other)
    {
        return other is TerrainObject && ((TerrainObject)other).blendPriority > blendPriority;
    }

    public BlendableTexture GetNeighbor(Direction8.Direction direction)
    {
        return neighbors[(int)direction];
    }

    /// <summary>
    /// The kind of ground: the name of the prefab the pool made this block from.
    /// </summary>
    public string GetTextureID()
    {
        return name;
    }
}
