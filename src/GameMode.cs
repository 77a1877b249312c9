/*
 * Names the modes the game can be in; None is zero, the default value.
 */
namespace MiraTro
{
    public enum GameMode
    {
        None = 0,
        Title,
        Help,
        Configure,
        GameWin,
        GameOver,
        Ingame,
    }
}
