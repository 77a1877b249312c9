/*
 * Names the kinds of map item, from Empty at zero through tiles, enemies, shots and explosions.
 */
namespace MiraTro
{
    public enum MapItemType
    {
        Empty = 0,
        Floor,
        IndestructableTile,
        DestructableTile,
        EnemyStructure,
        EnemyGround,
        EnemyAir,
        PlayerShot,
        EnemyMissile,
        EnemyShot,
        Explosion,
    };
}
