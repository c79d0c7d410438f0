/*
 * Tints two groups of mesh renderers, A and B, by writing _BaseColor into each renderer's
 * MaterialPropertyBlock instead of editing the shared material. Player units get two fixed colors.
 * AI units get a pair from AColors and BColors chosen by difficulty.
 */
using UnityEngine;

public class UnitMaterials : MonoBehaviour
{
    [SerializeField]
    MeshRenderer[] ARenderers;
    [SerializeField]
    MeshRenderer[] BRenderers;
    [SerializeField]
    private Color[] AColors;
    [SerializeField]
    private Color[] BColors;
    [SerializeField]
    private Color playerAColor;
    [SerializeField]
    private Color playerBColor;

    public void SetPlayerMaterial()
    {
        for (int i = 0; i < ARenderers.Length; i++)
        {
            SetRendererProperty(ARenderers[i], playerAColor);
        }
        for (int i = 0; i < BRenderers.Length; i++)
        {
            SetRendererProperty(BRenderers[i], playerBColor);
        }
    }

    public void SetAIMaterial(int AIDifficulty)
    {
        int materialIndex = AIDifficultyToMaterialIndex(AIDifficulty);
        for (int i = 0; i < ARenderers.Length; i++)
        {
            SetRendererProperty(ARenderers[i], AColors[materialIndex]);
        }
        for (int i = 0; i < BRenderers.Length; i++)
        {
            SetRendererProperty(BRenderers[i], BColors[materialIndex]);
        }
    }

    private void SetRendererProperty(MeshRenderer renderer, Color property)
    {
        MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();
        // Reading the existing block first keeps any other per-renderer overrides, so only the
        // color is replaced.
        renderer.GetPropertyBlock(propertyBlock);
        propertyBlock.SetColor("_BaseColor", property);
        renderer.SetPropertyBlock(propertyBlock);
    }

    private int AIDifficultyToMaterialIndex(int difficulty)
    {
        // Difficulties 0 to 2, and any unlisted value, use index 0. Difficulty 3 uses index 1 and
        // 4 uses index 2, so both color arrays need three entries for difficulty 4.
        switch (difficulty)
        {
            case 1:
            case 2:
            case 0:
                return 0;
            case 3:
            case 4:
                return difficulty - 2;
        }
        return 0;
    }
}
