namespace MiraTro
{
    /// <summary>
    /// Members are listed back to front, so their numeric order is the drawing order and each depth
    /// gets tiles, then shadow, then sprites.
    /// </summary>
    public enum DisplayLayer
    {
        VisualBackground = 0,
        MapBackground,
        MapLayer0Tiles,
        MapLayer0Shadow,
        MapLayer0Sprites,
        MapLayer1Tiles,
        MapLayer1Shadow,
        MapLayer1Sprites,
        MapLayer2Tiles,
        MapLayer2Shadow,
        MapLayer2Sprites,
        MapLayer3Tiles,
        MapLayer3Shadow,
        MapLayer3Sprites,
        MapLayer4Tiles,
        MapLayer4Shadow,
        MapLayer4Sprites,
        /// <summary>
        /// Enemy shots and missiles share the top sprite layer, so MapForeground keeps its value.
        /// </summary>
        MapProjectileLayer = MapLayer4Sprites,
        MapForeground,
        UI,
    }
}
