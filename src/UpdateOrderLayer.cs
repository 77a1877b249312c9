namespace MiraTro
{
    public enum UpdateOrderLayer
    {
        /// <summary>
        /// First is zero and is therefore also the default for a layer that was never assigned.
        /// </summary>
        First = 0,
        /// <summary>
        /// The order every sprite is given, after the managers that use First.
        /// </summary>
        MapSprites,
        Last,
    }
}
