/// <summary>
/// Bit masks for physics layers 6 to 9. wallsAndUnits adds two distinct bits, so it equals their
/// union.
/// </summary>
public class LayerLibrary {
    public static int groundLayer = 1 << 6;
    public static int unitLayer = 1 << 7;
    public static int wallLayer = 1 << 8;
    public static int terrainLayer = 1 << 9;
    public static int wallsAndUnits = unitLayer + wallLayer;
}
