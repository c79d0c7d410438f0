/*
 * Extension methods check whether a texture's neighbor in one of eight directions matches it,
 * blends with it, or overrides it. Each one fetches the neighbor through GetNeighbor and passes it
 * to the matching interface test. A null neighbor gives false in all three. The interface pairs
 * these tests with access to each tile's color grid and with a texture ID.
 */
using UnityEngine;


namespace BlendableTextureExtensions
{
    public static class BlendableTextureExtensions
    {
        public static bool HasMatchingTile(this BlendableTexture tex, Direction8.Direction dir)
        {
            BlendableTexture neighbor = tex.GetNeighbor(dir);
            if (neighbor == null) { return false; }
            else { return tex.MatchesWith(neighbor); }
        }

        public static bool HasBlendingTile(this BlendableTexture tex, Direction8.Direction dir)
        {
            BlendableTexture neighbor = tex.GetNeighbor(dir);
            if (neighbor == null) { return false; }
            else { return tex.BlendsWith(neighbor); }
        }

        public static bool HasOverridingTile(this BlendableTexture tex, Direction8.Direction dir)
        {
            BlendableTexture neighbor = tex.GetNeighbor(dir);
            if (neighbor == null) { return false; }
            else { return tex.IsOverriddenBy(neighbor); }
        }
    }
}

public interface BlendableTexture
{
    void ApplyTextureTile(Color[,] newTexture, int i, int j);
    Color[,] GetTextureTile(int i, int j);
    bool MatchesWith(BlendableTexture other);
    bool BlendsWith(BlendableTexture other);
    bool IsOverriddenBy(BlendableTexture other);
    BlendableTexture GetNeighbor(Direction8.Direction direction);
    string GetTextureID();
}
