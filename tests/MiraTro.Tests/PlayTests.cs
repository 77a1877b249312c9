/*
 * Plays the shipped levels frame by frame through GameDriver and checks movement, scoring, enemy
 * fire, deaths, pausing and level changes. StartGame puts the driver into play with input already
 * taken, and JumpToLevel swaps in another level. Fly runs up to a frame limit at a given height,
 * with fire held or let go, until its condition holds, and returns whether it did. Private lists
 * such as groundEnemyList, shots and the explosion lists are read by name, so the asserts watch
 * the objects the game itself updates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using MiraTro;
using Xunit;

namespace MiraTro.Tests
{
    /// <summary>
    /// Plays the shipped levels. On level 1 a structure and a Turret1 lie on the flight line, and
    /// an indestructible tile lies off it to the right; level 2 has a structure on a block, on the
    /// layer above the floor; level 3 has a bunker and level 4 a rocket launcher.
    /// </summary>
    public class PlayTests
    {
        // Tile 7 is the crater that a destroyed target leaves.
        private static readonly Rectangle Crater = new Rectangle(7 * 16, 0, 16, 16);

        private static MapTileItem Tile(GameDriver driver, int tileNr)
        {
            // MapTileItems holds null where a cell has no item, so those are skipped. The first
            // item with the tile number is returned, which is enough where a level holds one such
            // tile.
            return driver.Level.MapTileItems.First(t => t != null && t.TileNr == tileNr);
        }

        private static int DigitShown(SpriteGameVisual digit)
        {
            // Reverses the layout X = 48 + digit * 8; a glyph at X = 88 reads as (88 - 48) / 8 =
            // 5.
            return (digit.SourceRectangle.X - 48) / 8;
        }

        [Fact]
        public void NewGameLoadsLevel1AndStartsAfterGetReady()
        {
            using (GameDriver driver = new GameDriver())
            {
                // K on the title picks Start, the item hovered at 0.
                driver.Tap(Keys.K);
                Assert.Equal(GameMode.Ingame, driver.Game.CurrentGameMode);
                Assert.True(driver.Level.IsValidLevelLoaded);
                bool blinked = false;
                // Holding W through the first 290 frames does two things. It catches the get-ready
                // sprite while it blinks, and it shows that input is ignored, since the height
                // stays at the starting 17.
                for (int i = 0; i < 290; i++)
                {
                    driver.Press(Keys.W);
                    blinked |= driver.Visible(driver.Map, "getReadySprite");
                }
                Assert.True(blinked);
                Assert.False(driver.Map.AllowUserInput);
                Assert.Equal(17, driver.Level.PlayerMapHeight);

                // Twenty more frames end the wait. Input is then taken, the sprite is gone, the
                // second level digit shows 1 and every life sprite is shown.
                driver.Frames(20);
                Assert.True(driver.Map.AllowUserInput);
                Assert.False(driver.Visible(driver.Map, "getReadySprite"));
                Assert.Equal(1, DigitShown(GameDriver.Get<SpriteGameVisual[]>(driver.Map, "playerLevelSprites")[1]));
                Assert.All(GameDriver.Get<SpriteGameVisual[]>(driver.Map, "playerLifeSprites"), life => Assert.True(life.Visible));

                Vector2 anchor = driver.Map.PlayerScreenAnchorPosition;
                Vector2 start = driver.Level.PlayerMapPosition;
                float goalBar = GameDriver.Get<SpriteGameVisual>(driver.Map, "goalBarSprite").TargetPosition.Y;
                // Twenty frames of D move the screen anchor right by more than 20 and down by
                // exactly half of that.
                driver.Hold(20, Keys.D);
                Vector2 moved = driver.Map.PlayerScreenAnchorPosition - anchor;
                Assert.True(moved.X > 20);
                Assert.Equal(moved.X / 2, moved.Y, 0.01f);

                // With no keys held for 1000 frames the player still advances. Its map X grows,
                // its map Y shrinks and the goal bar's target rises.
                driver.Frames(1000);
                Assert.True(driver.Level.PlayerMapPosition.X > start.X);
                Assert.True(driver.Level.PlayerMapPosition.Y < start.Y);
                Assert.True(GameDriver.Get<SpriteGameVisual>(driver.Map, "goalBarSprite").TargetPosition.Y < goalBar);
            }
        }

        [Fact]
        public void ClimbAndSinkStopAtTheHeightRange()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartGame();
                // 100 frames up and 200 frames down are enough to reach each end of the height
                // range, where the height stops changing.
                driver.Hold(100, Keys.W);
                Assert.Equal(driver.Map.PlayerMaxMapHeight, driver.Level.PlayerMapHeight);

                driver.Hold(200, Keys.S);
                Assert.Equal(driver.Map.PlayerMinMapHeight, driver.Level.PlayerMapHeight);
            }
        }

        [Fact]
        public void ShootingTargetsScoresCountsUpAndRaisesTheHiscore()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartGame();
                MapTileItem structure = Tile(driver, 128);
                MapTileItem turret = Tile(driver, 192);
                // Level 1 starts with two ground enemies: the Turret1 on the flight line and a
                // Turret4.
                List<GroundEnemy> enemies = GameDriver.Get<List<GroundEnemy>>(driver.Level, "groundEnemyList");
                Assert.Equal(2, enemies.Count);

                // Each target is worth 25, so a requested score of 50 means both the structure and
                // the turret were hit. Both become floor showing the crater, and only the Turret4
                // is left.
                Assert.True(driver.Fly(3000, 6, true, () => driver.Map.RequestedPlayerScore == 50));

                Assert.Equal(MapItemType.Floor, structure.Type);
                Assert.Equal(Crater, structure.Sprite.SourceRectangle);
                Assert.Equal(MapItemType.Floor, turret.Type);
                Assert.Equal(Crater, turret.Sprite.SourceRectangle);
                Assert.Single(enemies);
                Assert.Equal(GroundEnemyType.Turret4, enemies[0].Type);

                // The shown score climbs one point a frame to the score asked for.
                Assert.True(driver.Map.CurrentPlayerScore < 50);
                // The shown score climbs one point a frame, so 50 more frames bring it level with
                // the requested 50. By then the hiscore has been raised to match.
                driver.Frames(50);
                Assert.Equal(50, driver.Map.CurrentPlayerScore);
                SpriteGameVisual[] digits = GameDriver.Get<SpriteGameVisual[]>(driver.Map, "playerScoreSprites");
                Assert.Equal(new[] { 0, 0, 0, 0, 0, 5, 0 }, digits.Select(DigitShown));
                Assert.Equal(50, driver.Game.Hiscore);

                // P pauses, then Escape while paused leaves for the title, which shows the raised
                // hiscore in its own digit sprites.
                driver.Tap(Keys.P, Keys.Escape);
                Assert.Equal(GameMode.Title, driver.Game.CurrentGameMode);
                digits = GameDriver.Get<SpriteGameVisual[]>(driver.Game, "playerHiscoreSprites");
                Assert.Equal(new[] { 0, 0, 0, 0, 0, 5, 0 }, digits.Select(DigitShown));
            }
        }

        [Fact]
        public void AStructureShotOnAnUpperLayerIsGoneAndScoresOnce()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartGame();
                driver.JumpToLevel(2);
                // The structure on the block is the level's only tile on layer 1.
                MapTileItem tower = driver.Level.MapTileItems.Single(t => t != null && t.LayerIndex == 1);

                Assert.True(driver.Fly(3000, 12, true, () => driver.Map.RequestedPlayerScore == 25));
                // A further 100 frames of fire prove the tower scores only once. Being above the
                // floor, it leaves no crater: it becomes empty and its sprite leaves the game's
                // components.
                driver.Fly(100, 12, true, () => false);
                Assert.Equal(25, driver.Map.RequestedPlayerScore);
                Assert.Equal(MapItemType.Empty, tower.Type);
                Assert.DoesNotContain(tower.Sprite, driver.Game.Components);
            }
        }

        [Fact]
        public void IndestructibleTileStopsAShotWithASmallExplosion()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartGame();
                // Twenty frames of D bring the indestructible tile, which lies right of the start,
                // onto the flight line.
                driver.Hold(20, Keys.D);
                List<SmallExplosion> explosions = GameDriver.Get<List<SmallExplosion>>(driver.Level, "smallExplosions");

                // The shot ends in a small explosion without scoring, and the tile keeps its type.
                Assert.True(driver.Fly(600, 6, true, () => explosions.Count > 0));
                Assert.Equal(0, driver.Map.RequestedPlayerScore);
                Assert.Equal(MapItemType.IndestructableTile, Tile(driver, 64).Type);
            }
        }

        [Theory]
        [InlineData(1)]
        [InlineData(3)]
        [InlineData(4)]
        public void EnemyFireDestroysAPlayerWhoStaysInItsWay(int level)
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartGame();
                // StartGame already loads level 1, so only the other levels need a jump.
                if (level != 1)
                {
                    driver.JumpToLevel(level);
                }

                // Flying at the start height of 17 without firing leaves the enemy alive and the
                // player in its fire. The hit starts the restart countdown, turns input off and
                // leaves one large explosion.
                Assert.True(driver.Fly(3000, 17, false, () => driver.Map.EndRestartLevelFrameCounter > 0));
                Assert.False(driver.Map.AllowUserInput);
                Assert.Single(GameDriver.Get<List<LargeExplosion>>(driver.Level, "largeExplosions"));
            }
        }

        [Fact]
        public void AnEnemyShotThatRunsOutOfTimeEndsInASmallExplosion()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartGame();
                GroundEnemy turret = GameDriver.Get<List<GroundEnemy>>(driver.Level, "groundEnemyList").First(e => e.Type == GroundEnemyType.Turret1);
                List<EnemyShot> shots = GameDriver.Get<List<EnemyShot>>(turret, "shots");
                List<SmallExplosion> explosions = GameDriver.Get<List<SmallExplosion>>(turret, "smallExplosions");

                // The shot flies at the height the player had; climbing away lets it pass.
                Assert.True(driver.Fly(3000, 17, false, () => shots.Count > 0));
                // Once a shot is fired, climbing to 34 lets it pass; it then times out into a
                // small explosion and is removed. The countdown stays at 0 because the player was
                // not hit.
                Assert.True(driver.Fly(200, 34, false, () => explosions.Count > 0));
                Assert.Empty(shots);
                Assert.Equal(0, driver.Map.EndRestartLevelFrameCounter);
            }
        }

        [Fact]
        public void FlyingIntoATileCostsALifeAndTheLevelsScore()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartGame();
                // First the structure is shot for 25 points. Then twenty frames of D line the
                // player up with the indestructible tile, and flying at height 0 without fire runs
                // into it.
                Assert.True(driver.Fly(600, 6, true, () => driver.Map.RequestedPlayerScore == 25));
                driver.Hold(20, Keys.D);

                Assert.True(driver.Fly(4000, 0, false, () => driver.Map.EndRestartLevelFrameCounter > 0));
                // After 181 frames the level has restarted. One of the three lives is gone, both
                // scores are back to 0, the level is still 1, the structure is back, and the 300
                // frame get-ready wait has begun again.
                driver.Frames(181);
                Assert.Equal(2, driver.Map.CurrentPlayerLives);
                Assert.Equal(0, driver.Map.CurrentPlayerScore);
                Assert.Equal(0, driver.Map.RequestedPlayerScore);
                Assert.Equal(1, driver.Map.CurrentPlayerLevel);
                Assert.Equal(MapItemType.EnemyStructure, Tile(driver, 128).Type);
                Assert.Equal(300, driver.Map.StartLevelFrameCounter);
            }
        }

        [Theory]
        [InlineData(null)]
        [InlineData("<map width=\"12\" height=\"40\"><layer name=\"0\"><data>1,1</data></layer></map>")]
        public void ALevelThatFailsToLoadIsFlownEmptyAndLeftForTheTitle(string levelText)
        {
            // No level 6 ships, so its file is missing unless the test writes one that breaks off
            // while the map is built.
            string file = Path.Combine(AppContext.BaseDirectory, "Levels", "level6.tmx");
            using (GameDriver driver = new GameDriver())
            {
                if (levelText != null)
                {
                    File.WriteAllText(file, levelText);
                }
                try
                {
                    driver.StartGame();
                    driver.JumpToLevel(6);
                    // In both cases the level is marked invalid. Play still runs for 200 frames at
                    // height 6 with fire held, and pause then Escape still return to the title.
                    Assert.False(driver.Level.IsValidLevelLoaded);

                    driver.Fly(200, 6, true, () => false);
                    driver.Tap(Keys.P, Keys.Escape);
                    Assert.Equal(GameMode.Title, driver.Game.CurrentGameMode);
                }
                finally
                {
                    // The file is deleted even when an assert fails, so no later run finds a level
                    // 6; File.Delete does nothing when the file is missing.
                    File.Delete(file);
                }
            }
        }

        [Fact]
        public void LosingTheLastLifeShowsGameOverAndKReturnsToTheTitle()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartGame();
                driver.JumpToLevel(4);

                // On level 4, a player who stays at 17 without firing is hit again and again until
                // every life is gone within 10000 frames. The loss sound plays, and K on the game
                // over screen returns to the title.
                Assert.True(driver.Fly(10000, 17, false, () => driver.Game.CurrentGameMode == GameMode.GameOver));
                Assert.Equal(0, driver.Map.CurrentPlayerLives);
                Assert.True(driver.Played(driver.Game.GameLossSound));

                driver.Tap(Keys.K);
                Assert.Equal(GameMode.Title, driver.Game.CurrentGameMode);
            }
        }

        [Fact]
        public void PauseHoldsPlayAndEscapeWhilePausedReturnsToTheTitle()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartGame();
                driver.Tap(Keys.P);
                // While paused, the map position stays the same over 100 frames; after unpausing
                // it changes.
                Assert.True(driver.Map.GamePaused);
                Assert.True(driver.Visible(driver.Map, "pausedSprite"));
                Vector2 position = driver.Level.PlayerMapPosition;
                driver.Frames(100);
                Assert.Equal(position, driver.Level.PlayerMapPosition);

                driver.Tap(Keys.P);
                Assert.False(driver.Map.GamePaused);
                Assert.False(driver.Visible(driver.Map, "pausedSprite"));
                driver.Frames(100);
                Assert.NotEqual(position, driver.Level.PlayerMapPosition);

                driver.Tap(Keys.P);
                // Escape while paused acts when the key is let go. With it still down the game
                // stays in play; only the empty Press that releases it brings the title and hides
                // the paused sprite.
                driver.Press(Keys.Escape);
                Assert.Equal(GameMode.Ingame, driver.Game.CurrentGameMode);
                driver.Press();
                Assert.Equal(GameMode.Title, driver.Game.CurrentGameMode);
                Assert.False(driver.Visible(driver.Map, "pausedSprite"));
            }
        }

        [Fact]
        public void ClearingALevelLoadsTheNextAndClearingLevel5Wins()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.StartGame();
                LevelManager level1 = driver.Level;
                // Level 1 is cleared at height 6 with fire held and no life lost. 301 frames
                // later, level 2 sits in a new LevelManager, is valid, and the stage clear sprite
                // is gone.
                Assert.True(driver.Fly(10100, 6, true, () => driver.Visible(driver.Map, "stageClearSprite")));
                Assert.Equal(3, driver.Map.CurrentPlayerLives);
                driver.Frames(301);
                Assert.Equal(2, driver.Map.CurrentPlayerLevel);
                Assert.NotSame(level1, driver.Level);
                Assert.True(driver.Level.IsValidLevelLoaded);
                Assert.False(driver.Visible(driver.Map, "stageClearSprite"));

                // Fire is let go at the goal, since K held there would pass the win screen at once.
                driver.JumpToLevel(5);
                Assert.True(driver.Fly(10100, 6, true, () => driver.Visible(driver.Map, "stageClearSprite")));
                // Clearing level 5 leads to the win screen and its sound instead of to another
                // level; K there returns to the title.
                Assert.True(driver.Fly(301, 6, false, () => driver.Game.CurrentGameMode == GameMode.GameWin));
                Assert.True(driver.Played(driver.Game.GameWinSound));
                driver.Tap(Keys.K);
                Assert.Equal(GameMode.Title, driver.Game.CurrentGameMode);
            }
        }

        [Fact]
        public void NoSoundEffectPlaysInPlayWithSoundEffectsOff()
        {
            using (GameDriver driver = new GameDriver())
            {
                // Sound effects are turned off before play starts.
                driver.Game.SfxOn = false;
                driver.StartGame();

                // No sound plays, so Fly runs all 600 frames and returns false. A score of at
                // least 25 shows that a target was still shot in that time.
                Assert.False(driver.Fly(600, 6, true, () => driver.AnyPlayed()));
                Assert.True(driver.Map.RequestedPlayerScore >= 25);
            }
        }
    }
}
