/*
 * A stationary ground enemy that sits on one tile of the level map, watches the player and fires
 * shots or missiles. It owns every projectile and small explosion it spawns. Prepare must come
 * first to supply the level manager, whose tile list, player position and height, screen anchor
 * and game object it reads throughout. Each Think call moves, draws and expires the existing
 * shots, missiles and explosions. It then either counts the fire cooldown down or, when the
 * cooldown is zero and the player is in range, fires according to Type. Unprepare removes the
 * sprites of everything still alive.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

namespace MiraTro
{
    public class GroundEnemy
    {
        #region fields
        public GroundEnemyType Type;

        /// <summary>
        /// Fire cooldown in Think calls. It drops by one per call while above zero. It is reset to
        /// MaxShotCounter as soon as the player is in range, before the type's direction check. So
        /// with 300 the enemy fires at most once every 301 calls, and a player in range but outside
        /// the allowed direction still starts a full wait with nothing fired.
        /// </summary>
        public int LastShotCounter;
        public int MaxShotCounter;

        /// <summary>
        /// Index into the level manager's MapTileItems for this enemy's tile; the -1 from the
        /// constructor must be replaced before Think runs, since Think indexes the list with it.
        /// </summary>
        public int mapTileItemIndex;

        /// <summary>
        /// Largest planar distance at which the enemy reacts; height plays no part in this check.
        /// </summary>
        public float ViewRange;

        private LevelManager myLevelManager = null;
        /// <summary>
        /// Projectiles and explosions are kept per enemy, and each entry holds registered sprites
        /// until it is removed through UnprepareItem.
        /// </summary>
        private List<EnemyShot> shots = new List<EnemyShot>();
        private List<EnemyMissile> missiles = new List<EnemyMissile>();
        private List<SmallExplosion> smallExplosions = new List<SmallExplosion>();
        #endregion

        /// <summary>
        /// These defaults leave the enemy unable to fire: Type None matches no firing branch, and
        /// ViewRange 0 admits only a player at distance zero.
        /// </summary>
        public GroundEnemy()
        {
            this.Type = GroundEnemyType.None;
            this.LastShotCounter = 0;
            this.MaxShotCounter = 300;
            this.mapTileItemIndex = -1;
            this.ViewRange = 0.0f;
        }

        #region methods
        /// <summary>
        /// Projectiles are updated before the firing decision, so one spawned in this call first
        /// moves on the next call.
        /// </summary>
        public void Think()
        {
            //update any enemy shots.
            this.UpdateShotBasedOnMapCenterPosition();

            //update any missiles.
            this.UpdateMissileBasedOnMapCenterPosition();

            //update any small explosions.
            this.UpdateSmallExplosionBasedOnMapCenterPosition();

            //access our ground enemy tile item to get the position and height.
            Vector2 mapPosition = this.myLevelManager.MapTileItems[this.mapTileItemIndex].Position + new Vector2(8, 12);
            float mapHeight = this.myLevelManager.MapTileItems[this.mapTileItemIndex].Height;

            //calc the position relative to our player.
            Vector2 enemyOffsetPosition = this.myLevelManager.PlayerOffsetMapPosition - mapPosition;
            // The firing point is offset by +8 on X and +12 on Y from the tile's Position, and
            // range, aim and projectile spawn all use it. This is the planar distance from that
            // point to the player; e.g. an offset of (-30, 40) gives 50, which is in range when
            // ViewRange is 50 or more.
            float enemyOffsetPositionLength = enemyOffsetPosition.Length();

            //determine if we can autofire.
            if (this.LastShotCounter == 0)
            {
                //check the view range.
                if (enemyOffsetPositionLength <= this.ViewRange)
                {
                    //we see you.
                    this.LastShotCounter = this.MaxShotCounter;

                    //determine our enemy types.
                    if (this.Type == GroundEnemyType.Turret1)
                    {
                        //this is a turret that can only fire up-left.
                        if (mapPosition.X >= this.myLevelManager.PlayerOffsetMapPosition.X && mapPosition.Y <= this.myLevelManager.PlayerOffsetMapPosition.Y)
                        {
                            //first, obtain the direction vector.
                            Vector3 targetVector = new Vector3(this.myLevelManager.PlayerOffsetMapPosition.X - mapPosition.X, this.myLevelManager.PlayerOffsetMapPosition.Y - mapPosition.Y, this.myLevelManager.PlayerMapHeight - mapHeight);
                            // Reached only when the player's X is no greater and Y no smaller than
                            // the firing point's. Normalizing the 3D offset splits one unit of
                            // travel between the map plane and height. For example, (-30, 40, 0)
                            // has length 50 and gives direction (-0.6, 0.8) with height rate 0;
                            // any height gap shortens the planar part.
                            Vector3 normalVector = targetVector;
                            normalVector.Normalize();

                            Vector2 newDirection = new Vector2(normalVector.X, normalVector.Y);
                            float newHeight = normalVector.Z;

                            //we have our normalized vector, use it to fire our shot.
                            this.SpawnShot(mapPosition, mapHeight, newDirection, newHeight, this.myLevelManager.MyManager.GetLevelProgressSpeedFactor());

                            // The sound plays only when a shot was actually spawned, and only with
                            // sound effects switched on.
                            if (this.myLevelManager.MyGame.SfxOn == true)
                            {
                                this.myLevelManager.MyGame.EnemyFireShotSound.Play();
                            }
                        }
                    }
                    else if (this.Type == GroundEnemyType.Turret2)
                    {
                        //this is a turret that can only fire down-left.
                        if (mapPosition.X >= this.myLevelManager.PlayerOffsetMapPosition.X && mapPosition.Y >= this.myLevelManager.PlayerOffsetMapPosition.Y)
                        {
                            //first, obtain the direction vector.
                            Vector3 targetVector = new Vector3(this.myLevelManager.PlayerOffsetMapPosition.X - mapPosition.X, this.myLevelManager.PlayerOffsetMapPosition.Y - mapPosition.Y, this.myLevelManager.PlayerMapHeight - mapHeight);
                            // Reached only when the player's X and Y are both no greater than the
                            // firing point's; aiming works as for Turret1.
                            Vector3 normalVector = targetVector;
                            normalVector.Normalize();

                            Vector2 newDirection = new Vector2(normalVector.X, normalVector.Y);
                            float newHeight = normalVector.Z;

                            //we have our normalized vector, use it to fire our shot.
                            this.SpawnShot(mapPosition, mapHeight, newDirection, newHeight, this.myLevelManager.MyManager.GetLevelProgressSpeedFactor());

                            if (this.myLevelManager.MyGame.SfxOn == true)
                            {
                                this.myLevelManager.MyGame.EnemyFireShotSound.Play();
                            }
                        }
                    }
                    else if (this.Type == GroundEnemyType.Turret3)
                    {
                        //this is a turret that can only fire up-right.
                        if (mapPosition.X <= this.myLevelManager.PlayerOffsetMapPosition.X && mapPosition.Y <= this.myLevelManager.PlayerOffsetMapPosition.Y)
                        {
                            //first, obtain the direction vector.
                            Vector3 targetVector = new Vector3(this.myLevelManager.PlayerOffsetMapPosition.X - mapPosition.X, this.myLevelManager.PlayerOffsetMapPosition.Y - mapPosition.Y, this.myLevelManager.PlayerMapHeight - mapHeight);
                            // Reached only when the player's X and Y are both no smaller than the
                            // firing point's; aiming works as for Turret1.
                            Vector3 normalVector = targetVector;
                            normalVector.Normalize();

                            Vector2 newDirection = new Vector2(normalVector.X, normalVector.Y);
                            float newHeight = normalVector.Z;

                            //we have our normalized vector, use it to fire our shot.
                            this.SpawnShot(mapPosition, mapHeight, newDirection, newHeight, this.myLevelManager.MyManager.GetLevelProgressSpeedFactor());

                            if (this.myLevelManager.MyGame.SfxOn == true)
                            {
                                this.myLevelManager.MyGame.EnemyFireShotSound.Play();
                            }
                        }
                    }
                    else if (this.Type == GroundEnemyType.Turret4)
                    {
                        //this is a turret that can only fire down-right.
                        if (mapPosition.X <= this.myLevelManager.PlayerOffsetMapPosition.X && mapPosition.Y >= this.myLevelManager.PlayerOffsetMapPosition.Y)
                        {
                            //first, obtain the direction vector.
                            Vector3 targetVector = new Vector3(this.myLevelManager.PlayerOffsetMapPosition.X - mapPosition.X, this.myLevelManager.PlayerOffsetMapPosition.Y - mapPosition.Y, this.myLevelManager.PlayerMapHeight - mapHeight);
                            // Reached only when the player's X is no smaller and Y no greater than
                            // the firing point's; aiming works as for Turret1.
                            Vector3 normalVector = targetVector;
                            normalVector.Normalize();

                            Vector2 newDirection = new Vector2(normalVector.X, normalVector.Y);
                            float newHeight = normalVector.Z;

                            //we have our normalized vector, use it to fire our shot.
                            this.SpawnShot(mapPosition, mapHeight, newDirection, newHeight, this.myLevelManager.MyManager.GetLevelProgressSpeedFactor());

                            if (this.myLevelManager.MyGame.SfxOn == true)
                            {
                                this.myLevelManager.MyGame.EnemyFireShotSound.Play();
                            }
                        }
                    }
                    else if (this.Type == GroundEnemyType.Bunker1)
                    {
                        //this is a bunker that can only fire street-level shots to the left only. It fires spread shots.
                        if (mapPosition.X >= this.myLevelManager.PlayerOffsetMapPosition.X)
                        {
                            //first, obtain the direction vector.
                            Vector3 targetVector1 = new Vector3(this.myLevelManager.PlayerOffsetMapPosition.X - mapPosition.X - 16, this.myLevelManager.PlayerOffsetMapPosition.Y - mapPosition.Y - 8, this.myLevelManager.PlayerMapHeight - mapHeight);
                            // The three aims are the player offset shifted by (-16, -8),
                            // unshifted, and shifted by (+16, +8), which gives a fan. For example,
                            // a player offset of (-40, 0) yields aims toward (-56, -8), (-40, 0)
                            // and (-24, 8). Only X decides whether the bunker fires.
                            Vector3 normalVector1 = targetVector1;
                            normalVector1.Normalize();

                            Vector3 targetVector2 = new Vector3(this.myLevelManager.PlayerOffsetMapPosition.X - mapPosition.X, this.myLevelManager.PlayerOffsetMapPosition.Y - mapPosition.Y, this.myLevelManager.PlayerMapHeight - mapHeight);
                            Vector3 normalVector2 = targetVector2;
                            normalVector2.Normalize();

                            Vector3 targetVector3 = new Vector3(this.myLevelManager.PlayerOffsetMapPosition.X - mapPosition.X + 16, this.myLevelManager.PlayerOffsetMapPosition.Y - mapPosition.Y + 8, this.myLevelManager.PlayerMapHeight - mapHeight);
                            Vector3 normalVector3 = targetVector3;
                            normalVector3.Normalize();

                            Vector2 newDirection1 = new Vector2(normalVector1.X, normalVector1.Y);
                            Vector2 newDirection2 = new Vector2(normalVector2.X, normalVector2.Y);
                            Vector2 newDirection3 = new Vector2(normalVector3.X, normalVector3.Y);
                            // All three shots share the centre aim's height rate, so they climb or
                            // sink together even though their planar directions differ.
                            float newHeight = normalVector2.Z;

                            //we have our normalized vector, use it to fire our shot.
                            this.SpawnShot(mapPosition, mapHeight, newDirection1, newHeight, this.myLevelManager.MyManager.GetLevelProgressSpeedFactor());
                            this.SpawnShot(mapPosition, mapHeight, newDirection2, newHeight, this.myLevelManager.MyManager.GetLevelProgressSpeedFactor());
                            this.SpawnShot(mapPosition, mapHeight, newDirection3, newHeight, this.myLevelManager.MyManager.GetLevelProgressSpeedFactor());

                            // One sound covers the whole three-shot volley.
                            if (this.myLevelManager.MyGame.SfxOn == true)
                            {
                                this.myLevelManager.MyGame.EnemyFireShotSound.Play();
                            }
                        }
                    }
                    else if (this.Type == GroundEnemyType.RocketLauncher1)
                    {
                        //this is a rocket launcher that can only fire missiles to the left only.
                        if (mapPosition.X >= this.myLevelManager.PlayerOffsetMapPosition.X)
                        {
                            //first, obtain the direction vector.
                            Vector3 targetVector = new Vector3(this.myLevelManager.PlayerOffsetMapPosition.X - mapPosition.X, this.myLevelManager.PlayerOffsetMapPosition.Y - mapPosition.Y, this.myLevelManager.PlayerMapHeight - mapHeight);
                            // Missiles are spawned at a quarter of the level's speed factor. The
                            // aim computed here is stored at spawn, but EnemyMissile.Move re-aims
                            // on its first call, so this direction is replaced at once.
                            Vector3 normalVector = targetVector;
                            normalVector.Normalize();

                            Vector2 newDirection = new Vector2(normalVector.X, normalVector.Y);
                            float newHeight = normalVector.Z;

                            //we have our normalized vector, use it to fire our missile.
                            this.SpawnMissile(mapPosition, mapHeight, newDirection, newHeight, 0.25f * this.myLevelManager.MyManager.GetLevelProgressSpeedFactor());

                            if (this.myLevelManager.MyGame.SfxOn == true)
                            {
                                this.myLevelManager.MyGame.EnemyFireMissileSound.Play();
                            }
                        }
                    }
                }
            }
            else
            {
                // While counting down, no range check or firing happens in this call.
                this.LastShotCounter -= 1;
            }
        }

        /// <summary>
        /// Builds a shot, registers its sprites through PrepareItem, then places it. SetHeight also
        /// replaces the projectile draw order from PrepareItem with the tile layer for this height;
        /// e.g. height 10 gives level 1 and MapLayer1Tiles. IsPlaying must be true, or the update
        /// loop skips the shot.
        /// </summary>
        private void SpawnShot(Vector2 mapPosition, float mapHeight, Vector2 newDirection, float newHeight, float newSpeed)
        {
            EnemyShot newShot = new EnemyShot();
            newShot.PrepareItem(this.myLevelManager.MyGame);
            newShot.SetPosition(mapPosition);
            newShot.SetHeight(mapHeight);
            newShot.IsPlaying = true;
            newShot.DirectionUnitVector = newDirection;
            newShot.HeightUnitValue = newHeight;
            newShot.Speed = newSpeed;

            this.shots.Add(newShot);
        }

        private void UpdateShotBasedOnMapCenterPosition()
        {
            if (this.shots.Count <= 0)
                return;

            // Iterating backwards keeps RemoveAt(i) from shifting entries that are still to be
            // visited.
            for (int i = this.shots.Count - 1; i >= 0; i--)
            {
                EnemyShot shot = this.shots[i];
                if (shot.IsPlaying == true)
                {
                    // Move runs before the screen update so the sprites are placed at this call's
                    // new map position; the base update also steps the shot's animation frame.
                    shot.Move();
                    shot.UpdateBasedOnMapCenterPosition(this.myLevelManager.PlayerMapPosition, this.myLevelManager.MapScreenCenterAnchorPosition);
                    shot.Show(true);

                    //check for shot lifetime.
                    shot.LifetimeFrames -= 1;
                    // A shot lives for 120 updates and then expires into a small explosion
                    // wherever it is.
                    if (shot.LifetimeFrames <= 0)
                    {
                        shot.Show(false);
                        shot.IsPlaying = false;
                        // UnprepareItem removes only the sprites from the game's components, so
                        // GetPosition and GetHeight still read the tile items when the explosion
                        // is placed just after.
                        shot.UnprepareItem();
                        this.shots.RemoveAt(i);

                        //spawn a small explosion.
                        this.SpawnSmallExplosion(shot.GetPosition(), shot.GetHeight());
                    }
                    else
                    {
                        //check for a collision against the player.
                        Vector2 offsetPosition = this.myLevelManager.PlayerOffsetMapPosition - shot.GetPosition();
                        float length = offsetPosition.Length();

                        float heightDifference = Math.Abs(this.myLevelManager.PlayerMapHeight - shot.GetHeight());

                        // A hit needs the shot within 8 units of the player on the map plane and
                        // within 4 units of height; e.g. a planar offset of (5, 6) is about 7.8
                        // and counts if the heights differ by 4 or less.
                        if (length <= 8 && heightDifference <= 4)
                        {
                            //collision detected!
                            shot.Show(false);
                            shot.IsPlaying = false;
                            shot.UnprepareItem();
                            this.shots.RemoveAt(i);

                            // DestroyPlayer unprepares every enemy, which empties this list, so
                            // the loop ends here.
                            this.myLevelManager.DestroyPlayer();
                            return;
                        }
                    }
                }
            }
        }

        private void SpawnMissile(Vector2 mapPosition, float mapHeight, Vector2 newDirection, float newHeight, float newSpeed)
        {
            EnemyMissile newMissile = new EnemyMissile();
            newMissile.PrepareItem(this.myLevelManager.MyGame);
            newMissile.SetPosition(mapPosition);
            newMissile.SetHeight(mapHeight);
            newMissile.IsPlaying = true;
            newMissile.DirectionUnitVector = newDirection;
            newMissile.HeightUnitValue = newHeight;
            newMissile.Speed = newSpeed;

            this.missiles.Add(newMissile);
        }

        private void UpdateMissileBasedOnMapCenterPosition()
        {
            if (this.missiles.Count <= 0)
                return;

            for (int i = this.missiles.Count - 1; i >= 0; i--)
            {
                EnemyMissile missile = this.missiles[i];
                if (missile.IsPlaying == true)
                {
                    // Missiles receive the player's position and height on every call, so their
                    // periodic re-aim and height steering follow the player.
                    missile.Move(this.myLevelManager.PlayerOffsetMapPosition, this.myLevelManager.PlayerMapHeight);
                    missile.UpdateBasedOnMapCenterPosition(this.myLevelManager.PlayerMapPosition, this.myLevelManager.MapScreenCenterAnchorPosition);
                    missile.Show(true);

                    //check for missile lifetime.
                    missile.LifetimeFrames -= 1;
                    // Missiles start with 480 lifetime frames, four times a shot's, before
                    // expiring into an explosion.
                    if (missile.LifetimeFrames <= 0)
                    {
                        missile.Show(false);
                        missile.IsPlaying = false;
                        missile.UnprepareItem();
                        this.missiles.RemoveAt(i);

                        //spawn a small explosion.
                        this.SpawnSmallExplosion(missile.GetPosition(), missile.GetHeight());
                    }
                    else
                    {
                        //check for a collision against the player.
                        Vector2 offsetPosition = this.myLevelManager.PlayerOffsetMapPosition - missile.GetPosition();
                        float length = offsetPosition.Length();

                        float heightDifference = Math.Abs(this.myLevelManager.PlayerMapHeight - missile.GetHeight());

                        // Same hit test as for shots: within 8 units on the plane and 4 in height.
                        if (length <= 8 && heightDifference <= 4)
                        {
                            //collision detected!
                            missile.Show(false);
                            missile.IsPlaying = false;
                            missile.UnprepareItem();
                            this.missiles.RemoveAt(i);

                            // DestroyPlayer unprepares every enemy, which empties this list, so
                            // the loop ends here.
                            this.myLevelManager.DestroyPlayer();
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An explosion starts playing at the projectile's last map position and height, and stays
        /// in the list until its IsPlaying turns false.
        /// </summary>
        private void SpawnSmallExplosion(Vector2 mapPosition, float mapHeight)
        {
            SmallExplosion newSmallExplosion = new SmallExplosion();
            newSmallExplosion.PrepareItem(this.myLevelManager.MyGame);
            newSmallExplosion.SetPosition(mapPosition);
            newSmallExplosion.SetHeight(mapHeight);
            newSmallExplosion.IsPlaying = true;

            this.smallExplosions.Add(newSmallExplosion);
        }

        private void UpdateSmallExplosionBasedOnMapCenterPosition()
        {
            if (this.smallExplosions.Count <= 0)
                return;

            for (int i = this.smallExplosions.Count - 1; i >= 0; i--)
            {
                // While playing, the base update places the explosion and steps its animation.
                // Once it has stopped, it is hidden, loses its sprites and leaves the list on the
                // next call.
                if (this.smallExplosions[i].IsPlaying == true)
                {
                    this.smallExplosions[i].UpdateBasedOnMapCenterPosition(this.myLevelManager.PlayerMapPosition, this.myLevelManager.MapScreenCenterAnchorPosition);
                    this.smallExplosions[i].Show(true);
                }
                else
                {
                    this.smallExplosions[i].Show(false);
                    this.smallExplosions[i].UnprepareItem();
                    this.smallExplosions.RemoveAt(i);
                }
            }
        }
        #endregion

        #region lifecycle methods
        /// <summary>
        /// Must run before Think or any spawn, since they all read the level manager stored here.
        /// </summary>
        public void Prepare(LevelManager newLevelManager)
        {
            this.myLevelManager = newLevelManager;
        }

        /// <summary>
        /// Hides and unregisters every live shot, missile and explosion, then empties the lists;
        /// the stored level manager and the cooldown are left unchanged.
        /// </summary>
        public void Unprepare()
        {
            foreach (EnemyShot shot in this.shots)
            {
                shot.Show(false);
                shot.UnprepareItem();
            }

            this.shots.Clear();

            foreach (EnemyMissile missile in this.missiles)
            {
                missile.Show(false);
                missile.UnprepareItem();
            }

            this.missiles.Clear();

            foreach (SmallExplosion smallExplosion in smallExplosions)
            {
                smallExplosion.Show(false);
                smallExplosion.UnprepareItem();
            }

            this.smallExplosions.Clear();
        }
        #endregion
    }
}
