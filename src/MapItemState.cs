/*
 * Names the life states of a map item; None is zero, so unset fields read None.
 */
namespace MiraTro
{
    public enum MapItemState
    {
        None = 0,
        Dead,
        Alive,
        Spawning,
        Dying,
    }
}
