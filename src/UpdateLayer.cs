namespace MiraTro
{
    public enum UpdateLayer
    {
        /// <summary>
        /// First is zero and is therefore also the default for a layer that was never assigned.
        /// </summary>
        First = 0,
        Last,
    }
}
