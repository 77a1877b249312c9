/*
 * Names the kinds of ground enemy; None, at zero, is the default value.
 */
namespace MiraTro
{
    public enum GroundEnemyType
    {
        None = 0,
        Turret1,
        Turret2,
        Turret3,
        Turret4,
        Bunker1,
        RocketLauncher1,
    }
}
