/*
 * Runs one level at a time and the status display around it, while the game mode is Ingame.
 * PrepareNewGame sets lives and score and calls RestartLevel, which builds a fresh LevelManager,
 * computes the level's start and end map positions, and resets every counter and flag. Each Update
 * then works through an ordered chain: a pending restart, the 300-frame stage-clear hold, the
 * 180-frame hold started by PlayEndHoldSequence, the 300-frame get-ready countdown, and finally
 * normal play, where input changes height and sideways position while goalReachFactor creeps
 * toward 1. After the chain it interpolates the player's map and screen positions into the shared
 * LevelManager and refreshes the player, shadow, bar, score, lives and level sprites. Update
 * dereferences levelManager in Ingame mode without a null check, so PrepareNewGame must run before
 * the mode becomes Ingame.
 */
using System;
using Microsoft.Xna.Framework;


namespace MiraTro {
    /// <summary>
    /// Draws nothing itself: everything the player sees comes from SpriteGameVisual components that
    /// this class registers once and then moves, retextures or shows and hides each frame.
    /// </summary>
    public class MapManagerGameComponent : GameComponent {
        //member variables

        protected MyGame myGame;

        //sprites and other visuals
        //player
        private SpriteGameVisual playerSprite;
        /// <summary>
        /// Five shadows, one per height band of 7 units; UpdatePlayerAndShadowDisplay shows only
        /// the one for the current band, each cut from its own column of tile row 21.
        /// </summary>
        private SpriteGameVisual[] playerShadowSprites;
        //user interface windows
        private SpriteGameVisual leftBarSprite;
        private SpriteGameVisual rightBarSprite;
        private SpriteGameVisual heightBarSprite;
        private SpriteGameVisual goalBarSprite;
        /// <summary>
        /// Three life icons, seven score digits and, in playerLevelSprites, two level digits at
        /// indices 0 and 1.
        /// </summary>
        private SpriteGameVisual[] playerLifeSprites;
        private SpriteGameVisual[] playerScoreSprites;
        private SpriteGameVisual[] playerLevelSprites;
        private SpriteGameVisual getReadySprite;
        private SpriteGameVisual pausedSprite;
        private SpriteGameVisual stageClearSprite;

        //level and player positions and related variables
        private Vector2 playerLeftMostScreenAnchorPosition = new Vector2 (11, 105);
        /// <summary>
        /// Offset added to the leftmost anchor when playerLeftRightFactor is 1, so the anchor
        /// slides diagonally from (11,105) to (85,142). It is also normalized into UnitMapRight.
        /// </summary>
        private Vector2 playerScreenRange = new Vector2 (74, 37);
        /// <summary>
        /// Change of playerLeftRightFactor per frame while left or right is held; crossing the
        /// whole range from 0 to 1 takes about 67 frames.
        /// </summary>
        private float playerLeftRightSpeed = 0.015f;
        /// <summary>
        /// Kept in [0,1] by Update and reset to 0.5 by RestartLevel, which puts the anchor at
        /// (48,123.5).
        /// </summary>
        private float playerLeftRightFactor;
        public Vector2 PlayerScreenAnchorPosition = new Vector2 (49, 124);
        /// <summary>
        /// Height change per frame while up or down is held; climbing the full 0 to 34 range takes
        /// about 97 frames.
        /// </summary>
        private float playerClimbSinkSpeed = 0.35f;
        public float PlayerMinMapHeight = 0;
        /// <summary>
        /// With 7 units per band, 34 gives band index 4, the last of the five shadow sprites. A
        /// maximum of 35 or more would produce index 5 in UpdatePlayerAndShadowDisplay.
        /// </summary>
        public float PlayerMaxMapHeight = 34; //5 * 7 * 0.8

        /// <summary>
        /// Level progress from 0 at levelStartPosition to 1 at levelEndPosition, driving both the
        /// map interpolation and the goal bar.
        /// </summary>
        private float goalReachFactor;
        /// <summary>
        /// Added once per frame of play, so a level takes 10000 playing frames to finish, not
        /// counting paused frames.
        /// </summary>
        private float goalReachFactorIncrementPerFrame = 0.0001f;
        private Vector2 levelStartPosition;
        private Vector2 levelEndPosition;

        private Vector2 playerScreenDims = new Vector2 (16,16);

        /// <summary>
        /// Unit direction from level start to level end, set in RestartLevel and exposed publicly.
        /// </summary>
        public Vector2 UnitMapForward;
        /// <summary>
        /// Normalized playerScreenRange, about (0.894, 0.447), the direction the player moves on
        /// screen when steering right.
        /// </summary>
        public Vector2 UnitMapRight;

        //player lives and score
        public int CurrentPlayerLives;
        public int CurrentPlayerScore;
        /// <summary>
        /// Target score; Update raises CurrentPlayerScore by 1 per frame until it reaches this, so
        /// the display counts up rather than jumping.
        /// </summary>
        public int RequestedPlayerScore;
        public int CurrentPlayerLevel = 0;
        /// <summary>
        /// Finishing the level with this number goes to the win screen instead of loading the next
        /// level.
        /// </summary>
        public int MaxPlayerLevel = 5;

        //flags
        private bool RequestReturnToTitleScreen = false;
        /// <summary>
        /// Published for other components. Update's own input handling is gated by the frame
        /// counters, not by this flag.
        /// </summary>
        public bool AllowUserInput = false;
        public bool AllowMapScrolling = false;
        /// <summary>
        /// Set here or by other code, and consumed at the start of the next Ingame Update, which
        /// restarts the level and skips the rest of that frame.
        /// </summary>
        public bool InitiateRestartLevel = false;
        public bool GamePaused = false;
        /// <summary>
        /// Edge detector for the pause button: cleared when a press toggles the pause and set again
        /// only after release, so holding the button toggles once.
        /// </summary>
        public bool GamePausedReset = true;

        //frame control and timing 
        public int FrameCounter = 0;
        /// <summary>
        /// Get-ready countdown, set to 300 by RestartLevel. Play and input begin only once it
        /// reaches 0.
        /// </summary>
        public int StartLevelFrameCounter;
        /// <summary>
        /// Hold started by PlayEndHoldSequence. When it runs out, a life is lost and the level
        /// either restarts or the game ends.
        /// </summary>
        public int EndRestartLevelFrameCounter = 0;
        /// <summary>
        /// Stage-clear hold started when goalReachFactor reaches 1. When it runs out, the level
        /// number advances.
        /// </summary>
        public int EndLevelOrGameActiveFrameCounter = 0;
        /// <summary>
        /// Score captured by RestartLevel and restored when a life is lost, so points earned in a
        /// failed attempt are taken away.
        /// </summary>
        private int levelStartPlayerScore = 0;

        //level manager
        private LevelManager levelManager = null;


        //functions

        public MapManagerGameComponent(Game game) : base(game) {
            //initialize member variables

            myGame = (MyGame) game;

            //necessary for any component
            Enabled = true;
            // Runs before the components in later update layers, so sprite positions and flags set
            // here are current when those components run in the same frame.
            UpdateOrder = (int)UpdateOrderLayer.First; //default

            //initialize game visuals
            InitializeSprites();
        }

        /// <summary>
        /// Each branch of the chain below is exclusive and checked in priority order: restart
        /// request, stage-clear hold, life-lost hold, then play if the countdown is done, otherwise
        /// the countdown. So a stage-clear hold in progress delays a life-lost hold.
        /// </summary>
        public override void Update(GameTime gameTime) {
            // Outside Ingame mode, only the hiding of the in-game sprites and the LevelManager
            // update run.
            if (myGame.CurrentGameMode == GameMode.Ingame) {
                //hiscore
                if (CurrentPlayerScore > myGame.Hiscore) {
                    // Compared against the displayed, still counting-up score, so the high score
                    // can trail RequestedPlayerScore for a few frames.
                    myGame.Hiscore = CurrentPlayerScore;
                }

                //if receiving a new level restart request, initiate restart level
                if (InitiateRestartLevel) {
                    InitiateRestartLevel = false;

                    //restart level
                    RestartLevel();
                    // Returning skips the display updates, the frame counter,
                    // levelManager.SubUpdate and base.Update for this frame. The freshly built
                    // level first updates on the next frame.
                    return;
                }

                //check if we need to end the level or player
                else if (EndLevelOrGameActiveFrameCounter > 0) {
                    // Stage-clear hold: no input or scrolling while it counts down. At 0 the level
                    // advances; for example, finishing level 5 gives 6, which exceeds
                    // MaxPlayerLevel 5 and leads to the win screen.
                    EndLevelOrGameActiveFrameCounter--;
                    if (EndLevelOrGameActiveFrameCounter == 0) {
                        CurrentPlayerLevel++;
                        if (CurrentPlayerLevel <= MaxPlayerLevel) {
                            InitiateRestartLevel = true;
                            return;
                        } else {
                            if (stageClearSprite.Visible) {
                                stageClearSprite.Visible = false;
                            }

                            //unload game screen
                            if (levelManager != null) {
                                // The level manager is told to release its screen before the mode
                                // switch. The reference is kept, so later Updates in other modes
                                // still call its SubUpdate.
                                levelManager.SubUnprepare();
                            }

                            //switch to game win screen
                            myGame.SwitchToGameWinScreen();
                            return;
                        }
                    }
                } else if (EndRestartLevelFrameCounter > 0) {
                    // Life-lost hold: it counts down from the 180 set by PlayEndHoldSequence, then
                    // applies the penalty on the frame it reaches 0.
                    EndRestartLevelFrameCounter--;
                    if (EndRestartLevelFrameCounter == 0) {
                        //reset score to beginning of level
                        RequestedPlayerScore = levelStartPlayerScore;
                        // Both values are reset, so the count-up does not continue from the lost
                        // points.
                        CurrentPlayerScore = levelStartPlayerScore;

                        //decrement number of lives left
                        CurrentPlayerLives--;

                        //if request for restarting the level is still true, it means the player has more lives left
                        if (CurrentPlayerLives > 0) {
                            // Lives remaining; for example, 3 drops to 2 and the level restarts.
                            // Going from 1 to 0 ends the game.
                            InitiateRestartLevel = true;
                            return;
                        } else {
                            //unload game screen
                            if (levelManager != null) {
                                levelManager.SubUnprepare();
                            }

                            //switch to game over screen
                            myGame.SwitchToGameOverScreen();
                            return;
                        }
                    }
                } else if (StartLevelFrameCounter == 0) {
                    // Countdown finished and no hold active, so this is normal play.
                    if (!AllowUserInput) {
                        AllowUserInput = true;
                    }

                    //toggle pause on each new press of the pause button
                    if (GamePausedReset && myGame.PausePressed) {
                        // Toggling happens only on a fresh press, because GamePausedReset must be
                        // true. It is restored only after PausePressed goes false.
                        GamePaused = !GamePaused;
                        GamePausedReset = false;
                        if (myGame.SfxOn) {
                            myGame.MenuSelectSound.Play();
                        }

                        if (GamePaused) {
                            if (!pausedSprite.Visible) {
                                pausedSprite.Visible = true;
                            }
                        } else {
                            if (pausedSprite.Visible) {
                                pausedSprite.Visible = false;
                            }
                        }
                    } else if (!GamePausedReset && !myGame.PausePressed) {
                        // Re-arms the toggle once the pause button is released.
                        GamePausedReset = true;
                    }

                    if (GamePaused) {
                        // While paused, leaving for the title screen takes a press of back
                        // followed by its release. The press sets the request flag and the release
                        // acts on it, so a held button does nothing until it is let go.
                        if (RequestReturnToTitleScreen && !myGame.BackPressed) {
                            RequestReturnToTitleScreen = false;

                            if (pausedSprite.Visible) {
                                pausedSprite.Visible = false;
                            }

                            //unload game screen
                            if (levelManager != null) {
                                levelManager.SubUnprepare();
                            }

                            if (myGame.SfxOn) {
                                myGame.MenuSelectSound.Play();
                            }

                            myGame.SwitchToTitleScreen();
                            return;
                        } else if (!RequestReturnToTitleScreen && myGame.BackPressed) {
                            RequestReturnToTitleScreen = true;
                        }
                    } else {
                        //handle climb and sink inputs
                        if (myGame.MoveUpPressed) {
                            // Climbing takes priority over sinking when both are held. Height is
                            // clamped to [PlayerMinMapHeight, PlayerMaxMapHeight], which keeps the
                            // band index used for shadows and draw order in range.
                            levelManager.PlayerMapHeight += playerClimbSinkSpeed;
                            if (levelManager.PlayerMapHeight > PlayerMaxMapHeight) {
                                levelManager.PlayerMapHeight = PlayerMaxMapHeight;
                            }
                        } else if (myGame.MoveDownPressed) {
                            levelManager.PlayerMapHeight -= playerClimbSinkSpeed;
                            if (levelManager.PlayerMapHeight < PlayerMinMapHeight) {
                                levelManager.PlayerMapHeight = PlayerMinMapHeight;
                            }
                        }

                        //handle left and right inputs
                        if (myGame.MoveLeftPressed) {
                            // Left takes priority over right. The factor is clamped to [0,1], the
                            // two ends of playerScreenRange.
                            playerLeftRightFactor -= playerLeftRightSpeed;
                            if (playerLeftRightFactor < 0) {
                                playerLeftRightFactor = 0;
                            }
                        } else if (myGame.MoveRightPressed) {
                            playerLeftRightFactor += playerLeftRightSpeed;
                            if (playerLeftRightFactor > 1) {
                                playerLeftRightFactor = 1;
                            }
                        }

                        //increment goal reach factor every frame
                        if (AllowMapScrolling) {
                            // Progress advances only while scrolling is allowed and the game is
                            // not paused. Reaching 1 clamps it there and starts the 300-frame
                            // stage-clear hold, which takes priority in the chain from the next
                            // frame.
                            goalReachFactor += goalReachFactorIncrementPerFrame;
                            if (goalReachFactor >= 1) {
                                goalReachFactor = 1;
                                //no more user input allowed till the level end sequence is finished
                                AllowUserInput = false;
                                EndLevelOrGameActiveFrameCounter = 300;
                                if (!stageClearSprite.Visible) {
                                    stageClearSprite.Visible = true;
                                }
                            }
                        }

                        //hide get ready sprite
                        if (getReadySprite.Visible) {
                            // The countdown leaves the get-ready sprite in whatever phase of its
                            // blink it was in, so the first playing frame hides it.
                            getReadySprite.Visible = false;
                        }
                    }
                } else {
                    //decrement start level frame counter
                    StartLevelFrameCounter--;

                    //set visibility for get ready sprite
                    int numFramesToNextFlick = FrameCounter % (30 + 30);
                    // FrameCounter modulo 60 makes the message blink: shown for 30 frames, then
                    // hidden for 30. The visibility is written only when it needs to change.
                    if ( (numFramesToNextFlick < 30) && !getReadySprite.Visible) {
                        getReadySprite.Visible = true;
                    }
                    else if ( (numFramesToNextFlick >= 30) && getReadySprite.Visible) { 
                        getReadySprite.Visible = false; 
                    }
                }

                //make sure ingame sprites are visible
                ShowSpritesForIngameMode(true);
                // These calls run every Ingame frame, after pause or holds, because the mode can
                // become Ingame without this component having shown anything yet.
                ShowTilesForIngameMode(true);

                //interpolate player and map screen positions
                InterpolatePlayerMapPosition();

                //update player and shadow display
                UpdatePlayerAndShadowDisplay();

                //update height bar display
                UpdatePlayerHeightBarDisplay();

                //update goal reach factor display
                UpdateGoalReachFactorDisplay();

                //update player score and level displays
                UpdatePlayerScoreDisplay();
                // ShowSpritesForIngameMode just made all life icons and shadows visible. These
                // display updates must come after it to hide the surplus ones in the same frame.
                UpdatePlayerLivesDisplay();
                UpdatePlayerLevelDisplay();

                //always update the current score to get closer to the requested score
                if (CurrentPlayerScore < RequestedPlayerScore) {
                    // Count-up of one point per frame; a 100-point award takes 100 frames to show
                    // fully. It also runs while paused or during holds.
                    CurrentPlayerScore++;
                }

                //update our frame counter
                FrameCounter++;
                // Keeps FrameCounter in 0..999. It only drives the get-ready blink.
                while (FrameCounter >= 1000) {
                    FrameCounter -= 1000;
                }
            }
            else {
                //hide ingame sprites
                ShowSpritesForIngameMode(false);
                // Outside Ingame, the in-game sprites and the map tiles are hidden each frame.
                ShowTilesForIngameMode(false);
            }

            //the level manager updates in every mode and checks the mode itself
            if (levelManager != null) {
                // Runs in every mode, after this component's own state changes for the frame, so
                // the level manager sees the positions set above.
                levelManager.SubUpdate();
            }

            // Lets the framework's base GameComponent update run after this component's own work.
            base.Update(gameTime);
        }

        /// <summary>
        /// Linear interpolation between the level's start and end by goalReachFactor; at 0.5, for
        /// example, the map position is the midpoint. The screen anchor is interpolated the same
        /// way along playerScreenRange by playerLeftRightFactor.
        /// </summary>
        private void InterpolatePlayerMapPosition () {
            levelManager.PlayerMapPosition.X = levelStartPosition.X + (levelEndPosition.X - levelStartPosition.X) * goalReachFactor;
            levelManager.PlayerMapPosition.Y = levelStartPosition.Y + (levelEndPosition.Y - levelStartPosition.Y) * goalReachFactor;

            PlayerScreenAnchorPosition.X = playerLeftMostScreenAnchorPosition.X + playerLeftRightFactor * playerScreenRange.X;
            PlayerScreenAnchorPosition.Y = playerLeftMostScreenAnchorPosition.Y + playerLeftRightFactor * playerScreenRange.Y;

            // Shifts the player's map position by the vector from the player's screen anchor to
            // MapScreenCenterAnchorPosition. Steering therefore changes the map offset while the
            // map position itself follows only goalReachFactor.
            levelManager.PlayerOffsetMapPosition = levelManager.PlayerMapPosition - ( levelManager.MapScreenCenterAnchorPosition - PlayerScreenAnchorPosition );
        }

        /// <summary>
        /// Each Visible property is written only when it differs from the requested state. This
        /// bulk pass is later corrected in the same frame by the shadow and lives updates.
        /// </summary>
        private void ShowSpritesForIngameMode(bool flag) {
            if (playerSprite.Visible != flag) {
                playerSprite.Visible = flag;
            }
            for (int i=0; i<playerShadowSprites.Length; i++) {
                if (playerShadowSprites[i].Visible != flag) {
                    playerShadowSprites[i].Visible = flag;
                }
            } 
            if (leftBarSprite.Visible != flag) {
                leftBarSprite.Visible = flag;
            }
            if (rightBarSprite.Visible != flag) {
                rightBarSprite.Visible = flag;
            }
            if (heightBarSprite.Visible != flag) {
                heightBarSprite.Visible = flag;
            }
            if (goalBarSprite.Visible != flag) {
                goalBarSprite.Visible = flag;
            }
            // The fixed bounds match the three life icons, seven score digits and the two level
            // digits that were created.
            for (int i=0; i<=2; i++) {
                if (playerLifeSprites[i].Visible != flag) {
                    playerLifeSprites[i].Visible = flag;
                }
            }
            for (int i=0; i<=6; i++) {
                if (playerScoreSprites[i].Visible != flag) {
                    playerScoreSprites[i].Visible = flag;
                }
            }
            for (int i=0; i<=1; i++) {
                if (playerLevelSprites[i].Visible != flag) {
                    playerLevelSprites[i].Visible = flag;
                }
            }
        }

        private void ShowTilesForIngameMode(bool flag) {
            if (levelManager != null) {
                levelManager.ShowAllMapSprites(flag);
            }
        }

        /// <summary>
        /// The 16x16 player sprite is centred on the screen anchor by subtracting 8, and lifted by
        /// one pixel per unit of height. Its shadow stays on the ground at the anchor.
        /// </summary>
        private void UpdatePlayerAndShadowDisplay () {
            playerSprite.TargetPosition.X = PlayerScreenAnchorPosition.X - 8;
            playerSprite.TargetPosition.Y = PlayerScreenAnchorPosition.Y - levelManager.PlayerMapHeight - 8;

            //essentially, our minimum height is 7, and any 7 distances segment boundary delineates height progression
            int progress = (int)levelManager.PlayerMapHeight / 7;
            // Height 17, for example, gives band 2 and MapLayer2Sprites. A band outside 0 to 4
            // matches no branch and keeps the previous draw order.
            if (progress == 0) {
                playerSprite.DrawOrder = (int)DisplayLayer.MapLayer0Sprites;
            } else if (progress == 1) {
                playerSprite.DrawOrder = (int)DisplayLayer.MapLayer1Sprites;
            } else if (progress == 2) {
                playerSprite.DrawOrder = (int)DisplayLayer.MapLayer2Sprites;
            } else if (progress == 3) {
                playerSprite.DrawOrder = (int)DisplayLayer.MapLayer3Sprites;
            } else if (progress == 4) {
                playerSprite.DrawOrder = (int)DisplayLayer.MapLayer4Sprites;
            }

            // All five shadows share the anchor position; only the chosen one is shown.
            playerShadowSprites[0].TargetPosition = new Vector2(PlayerScreenAnchorPosition.X - 8, PlayerScreenAnchorPosition.Y - 8);
            playerShadowSprites[1].TargetPosition = new Vector2(PlayerScreenAnchorPosition.X - 8, PlayerScreenAnchorPosition.Y - 8);
            playerShadowSprites[2].TargetPosition = new Vector2(PlayerScreenAnchorPosition.X - 8, PlayerScreenAnchorPosition.Y - 8);
            playerShadowSprites[3].TargetPosition = new Vector2(PlayerScreenAnchorPosition.X - 8, PlayerScreenAnchorPosition.Y - 8);
            playerShadowSprites[4].TargetPosition = new Vector2(PlayerScreenAnchorPosition.X - 8, PlayerScreenAnchorPosition.Y - 8);

            // Hides every shadow first, so exactly one is visible after the next step.
            playerShadowSprites[0].Visible = false;
            playerShadowSprites[1].Visible = false;
            playerShadowSprites[2].Visible = false;
            playerShadowSprites[3].Visible = false;
            playerShadowSprites[4].Visible = false;

            int curShadowIndex = (int)(levelManager.PlayerMapHeight / 7);
            // Same band as the draw order: height 20.5 gives 20.5 / 7 = 2.93, truncated to index
            // 2.
            playerShadowSprites[curShadowIndex].Visible = true;
        }
        
        /// <summary>
        /// Integer math with multiplication first, so the bar is 0 to 80 pixels tall. For example,
        /// height 17 gives 80 * 17 / 34 = 40.
        /// </summary>
        private void UpdatePlayerHeightBarDisplay () {
            //set height bar
            int barValue = 80 * (int)levelManager.PlayerMapHeight / ( (int)PlayerMaxMapHeight - (int)PlayerMinMapHeight );
            // Keeps the bar's bottom edge fixed at 112 and grows it upward; height 17 puts its top
            // at 72, and full height puts it at 32, the position set in InitializeSprites.
            heightBarSprite.TargetPosition.Y = 112 - barValue;
            heightBarSprite.TargetSize.Y = barValue;
        }

        private void UpdateGoalReachFactorDisplay () {
            // The goal marker moves from Y 109 at the level start to 109 - 77 = 32 at the end, the
            // same top as the height bar.
            goalBarSprite.TargetPosition.Y = 109 - (goalReachFactor * 77);
        }

        private void UpdatePlayerScoreDisplay () {
            int [] playerScoreDigits = new int [7];
            int remainderScoreValue = CurrentPlayerScore;
            // Splits the score into seven decimal digits by repeated division and subtraction;
            // 1234567 gives 1,2,3,4,5,6,7. The first digit holds millions and above, so it stays a
            // single digit only below 10,000,000.
            playerScoreDigits[0] = remainderScoreValue / 1000000;
            remainderScoreValue -= playerScoreDigits[0] * 1000000;
            playerScoreDigits[1] = remainderScoreValue / 100000;
            remainderScoreValue -= playerScoreDigits[1] * 100000;
            playerScoreDigits[2] = remainderScoreValue / 10000;
            remainderScoreValue -= playerScoreDigits[2] * 10000;
            playerScoreDigits[3] = remainderScoreValue / 1000;
            remainderScoreValue -= playerScoreDigits[3] * 1000;
            playerScoreDigits[4] = remainderScoreValue / 100;
            remainderScoreValue -= playerScoreDigits[4] * 100;
            playerScoreDigits[5] = remainderScoreValue / 10;
            remainderScoreValue -= playerScoreDigits[5] * 10;
            playerScoreDigits[6] = remainderScoreValue;

            //update display
            playerScoreSprites[0].SourceRectangle.X = 48 + playerScoreDigits[0] * 8;
            // Digit glyphs sit 8 pixels apart starting at X 48 of the sprite row, so digit 3 is
            // read from X 72.
            playerScoreSprites[1].SourceRectangle.X = 48 + playerScoreDigits[1] * 8;
            playerScoreSprites[2].SourceRectangle.X = 48 + playerScoreDigits[2] * 8;
            playerScoreSprites[3].SourceRectangle.X = 48 + playerScoreDigits[3] * 8;
            playerScoreSprites[4].SourceRectangle.X = 48 + playerScoreDigits[4] * 8;
            playerScoreSprites[5].SourceRectangle.X = 48 + playerScoreDigits[5] * 8;
            playerScoreSprites[6].SourceRectangle.X = 48 + playerScoreDigits[6] * 8;
        }

        private void UpdatePlayerLivesDisplay () {
            // The icons fill from the left: two lives show icons 0 and 1. Any count of three or
            // more shows all three.
            playerLifeSprites[2].Visible = ( (CurrentPlayerLives < 3) ? false : true);
            playerLifeSprites[1].Visible = ( (CurrentPlayerLives < 2) ? false : true);
            playerLifeSprites[0].Visible = ( (CurrentPlayerLives < 1) ? false : true);
        }

        /// <summary>
        /// Two digits by the same division method as the score; level 5 gives 0 and 5, showing
        /// "05".
        /// </summary>
        private void UpdatePlayerLevelDisplay () {
            int [] playerLevelDigits = new int [2];
            int remainderLevelValue = CurrentPlayerLevel;
            playerLevelDigits[0] = remainderLevelValue / 10;
            remainderLevelValue -= playerLevelDigits[0] * 10;
            playerLevelDigits[1] = remainderLevelValue;

            //update display
            playerLevelSprites[0].SourceRectangle.X = 48 + playerLevelDigits[0] * 8;
            playerLevelSprites[1].SourceRectangle.X = 48 + playerLevelDigits[1] * 8;
        }

        /// <summary>
        /// Creates every in-game sprite once and registers each one as a game component. Enabled =
        /// false means these components do not run their own Update. Draw order sets the layering:
        /// shadows on MapLayer0Shadow, the player on a sprite layer by height, status bars and
        /// messages on MapForeground, and digits and life icons on UI.
        /// </summary>
        private void InitializeSprites () {
            //player
            playerSprite = new SpriteGameVisual (myGame);
            // Only the starting layer; UpdatePlayerAndShadowDisplay changes the draw order every
            // frame to match the height band.
            playerSprite.DrawOrder = (int)DisplayLayer.MapLayer0Sprites;
            playerSprite.Enabled = false;
            playerSprite.UpdateOrder = (int)UpdateOrderLayer.MapSprites;
            playerSprite.SourceImage = myGame.TilesTexture;
            // The player graphic is the first 16x16 cell of tile row 20, at Y 320.
            playerSprite.SourceRectangle = new Rectangle (0, 20 * (int)playerScreenDims.Y, (int)playerScreenDims.X, (int)playerScreenDims.Y);
            playerSprite.TargetPosition = new Vector2 (0,0);
            playerSprite.TargetSize = new Vector2 (16,16);
            // Each sprite is added to the game's component list here, once. LevelManager's map
            // sprites are removed on restart, but these persist for the life of this component.
            myGame.Components.Add(playerSprite);
            int tileSize = 16;

            // Shadow i uses column i of tile row 21, so each height band has its own shadow
            // graphic.
            playerShadowSprites = new SpriteGameVisual [5];
            playerShadowSprites[0] = new SpriteGameVisual (myGame);
            playerShadowSprites[0].DrawOrder = (int)DisplayLayer.MapLayer0Shadow;
            playerShadowSprites[0].Enabled = false;
            playerShadowSprites[0].UpdateOrder = (int)UpdateOrderLayer.MapSprites;
            playerShadowSprites[0].SourceImage = myGame.TilesTexture;
            playerShadowSprites[0].SourceRectangle = new Rectangle (0 * tileSize, 21 * tileSize, tileSize, tileSize);
            playerShadowSprites[0].TargetPosition = new Vector2 (0,0);
            playerShadowSprites[0].TargetSize = new Vector2 (16,16);
            myGame.Components.Add(playerShadowSprites[0]);
            playerShadowSprites[1] = new SpriteGameVisual (myGame);
            playerShadowSprites[1].DrawOrder = (int)DisplayLayer.MapLayer0Shadow;
            playerShadowSprites[1].Enabled = false;
            playerShadowSprites[1].UpdateOrder = (int)UpdateOrderLayer.MapSprites;
            playerShadowSprites[1].SourceImage = myGame.TilesTexture;
            playerShadowSprites[1].SourceRectangle = new Rectangle (1 * tileSize, 21 * tileSize, tileSize, tileSize);
            playerShadowSprites[1].TargetPosition = new Vector2 (0,0);
            playerShadowSprites[1].TargetSize = new Vector2 (16,16);
            myGame.Components.Add(playerShadowSprites[1]);
            playerShadowSprites[2] = new SpriteGameVisual (myGame);
            playerShadowSprites[2].DrawOrder = (int)DisplayLayer.MapLayer0Shadow;
            playerShadowSprites[2].Enabled = false;
            playerShadowSprites[2].UpdateOrder = (int)UpdateOrderLayer.MapSprites;
            playerShadowSprites[2].SourceImage = myGame.TilesTexture;
            playerShadowSprites[2].SourceRectangle = new Rectangle (2 * tileSize, 21 * tileSize, tileSize, tileSize);
            playerShadowSprites[2].TargetPosition = new Vector2 (0,0);
            playerShadowSprites[2].TargetSize = new Vector2 (16,16);
            myGame.Components.Add(playerShadowSprites[2]);
            playerShadowSprites[3] = new SpriteGameVisual (myGame);
            playerShadowSprites[3].DrawOrder = (int)DisplayLayer.MapLayer0Shadow;
            playerShadowSprites[3].Enabled = false;
            playerShadowSprites[3].UpdateOrder = (int)UpdateOrderLayer.MapSprites;
            playerShadowSprites[3].SourceImage = myGame.TilesTexture;
            playerShadowSprites[3].SourceRectangle = new Rectangle (3 * tileSize, 21 * tileSize, tileSize, tileSize);
            playerShadowSprites[3].TargetPosition = new Vector2 (0,0);
            playerShadowSprites[3].TargetSize = new Vector2 (16,16);
            myGame.Components.Add(playerShadowSprites[3]);
            playerShadowSprites[4] = new SpriteGameVisual (myGame);
            playerShadowSprites[4].DrawOrder = (int)DisplayLayer.MapLayer0Shadow;
            playerShadowSprites[4].Enabled = false;
            playerShadowSprites[4].UpdateOrder = (int)UpdateOrderLayer.MapSprites;
            playerShadowSprites[4].SourceImage = myGame.TilesTexture;
            playerShadowSprites[4].SourceRectangle = new Rectangle (4 * tileSize, 21 * tileSize, tileSize, tileSize);
            playerShadowSprites[4].TargetPosition = new Vector2 (0,0);
            playerShadowSprites[4].TargetSize = new Vector2 (16,16);
            myGame.Components.Add(playerShadowSprites[4]);

            //UI
            //left health bar
            leftBarSprite = new SpriteGameVisual (myGame);
            leftBarSprite.DrawOrder = (int)DisplayLayer.MapForeground;
            leftBarSprite.Enabled = false;
            leftBarSprite.UpdateOrder = 1;
            leftBarSprite.SourceImage = myGame.IngameScreenTexture;
            // Source and target rectangles coincide, so the left strip of the in-game screen image
            // is drawn one to one. The right strip is copied the same way at X 152.
            leftBarSprite.SourceRectangle = new Rectangle (0, 0, 8, 144);
            leftBarSprite.TargetPosition = new Vector2 (0,0);
            leftBarSprite.TargetSize = new Vector2 (8,144);
            myGame.Components.Add(leftBarSprite);
            //right health bar
            rightBarSprite = new SpriteGameVisual (myGame);
            rightBarSprite.DrawOrder = (int)DisplayLayer.MapForeground;
            rightBarSprite.Enabled = false;
            rightBarSprite.UpdateOrder = 1;
            rightBarSprite.SourceImage = myGame.IngameScreenTexture;
            rightBarSprite.SourceRectangle = new Rectangle (152, 0, 8, 144);
            rightBarSprite.TargetPosition = new Vector2 (152,0);
            rightBarSprite.TargetSize = new Vector2 (8,144);
            myGame.Components.Add(rightBarSprite);
            //height bar
            heightBarSprite = new SpriteGameVisual (myGame);
            heightBarSprite.DrawOrder = (int)DisplayLayer.MapForeground;
            heightBarSprite.Enabled = false;
            heightBarSprite.UpdateOrder = 1;
            heightBarSprite.SourceImage = myGame.TilesTexture;
            // The bar occupies Y 32 to 112. UpdatePlayerHeightBarDisplay keeps that bottom edge
            // and shrinks the bar from the top.
            heightBarSprite.SourceRectangle = new Rectangle (1, 15 * 16, 6, 80);
            heightBarSprite.TargetPosition = new Vector2 (1, 32);
            heightBarSprite.TargetSize = new Vector2 (6, 80);
            myGame.Components.Add(heightBarSprite);
            //horizontal goal bar
            goalBarSprite = new SpriteGameVisual (myGame);
            goalBarSprite.DrawOrder = (int)DisplayLayer.MapForeground;
            goalBarSprite.Enabled = false;
            goalBarSprite.UpdateOrder = 1;
            goalBarSprite.SourceImage = myGame.TilesTexture;
            goalBarSprite.SourceRectangle = new Rectangle (15, 15 * 16, 6, 3);
            // The marker starts at Y 109, matching goalReachFactor 0 in
            // UpdateGoalReachFactorDisplay.
            goalBarSprite.TargetPosition = new Vector2 (153, 109);
            goalBarSprite.TargetSize = new Vector2 (6, 3);
            myGame.Components.Add(goalBarSprite);

            //player lives
            playerLifeSprites = new SpriteGameVisual [3];
            for (int i=0; i<=2; i++) {
                playerLifeSprites[i] = new SpriteGameVisual (myGame);
                playerLifeSprites[i].DrawOrder = (int)DisplayLayer.UI;
                playerLifeSprites[i].Enabled = false;
                playerLifeSprites[i].UpdateOrder = 1;
                playerLifeSprites[i].SourceImage = myGame.TilesTexture;
                playerLifeSprites[i].SourceRectangle = new Rectangle (32, 15 * 16, 8, 8);
                // The three icons sit at X 12, 20 and 28 on row Y 14.
                playerLifeSprites[i].TargetPosition = new Vector2 (12 + i * 8, 14);
                playerLifeSprites[i].TargetSize = new Vector2 (8, 8);
                myGame.Components.Add(playerLifeSprites[i]);
            }
            //player score
            playerScoreSprites = new SpriteGameVisual [7];
            for (int i=0; i<=6; i++) {
                playerScoreSprites[i] = new SpriteGameVisual (myGame);
                playerScoreSprites[i].DrawOrder = (int)DisplayLayer.UI;
                playerScoreSprites[i].Enabled = false;
                playerScoreSprites[i].UpdateOrder = 1;
                playerScoreSprites[i].SourceImage = myGame.TilesTexture;
                // Starts on the "0" glyph; UpdatePlayerScoreDisplay replaces the source X every
                // frame.
                playerScoreSprites[i].SourceRectangle = new Rectangle (48, 15 * 16, 8, 8);
                // The seven digits run from X 12 to 60 along the top row at Y 4.
                playerScoreSprites[i].TargetPosition = new Vector2 (12 + i * 8, 4);
                playerScoreSprites[i].TargetSize = new Vector2 (8, 8);
                myGame.Components.Add(playerScoreSprites[i]);
            }
            //player level
            playerLevelSprites = new SpriteGameVisual [7];
            // Only two level digits are created and used; the display sits at X 130 and 138, Y
            // 132.
            for (int i=0; i<=1; i++) {
                playerLevelSprites[i] = new SpriteGameVisual (myGame);
                playerLevelSprites[i].DrawOrder = (int)DisplayLayer.UI;
                playerLevelSprites[i].Enabled = false;
                playerLevelSprites[i].UpdateOrder = 1;
                playerLevelSprites[i].SourceImage = myGame.TilesTexture;
                playerLevelSprites[i].SourceRectangle = new Rectangle (48, 15 * 16, 8, 8);
                playerLevelSprites[i].TargetPosition = new Vector2 (130 + i * 8, 132);
                playerLevelSprites[i].TargetSize = new Vector2 (8, 8);
                myGame.Components.Add(playerLevelSprites[i]);
            }

            //IN GAME STATE MESSAGES:
            //get ready message
            getReadySprite = new SpriteGameVisual (myGame);
            getReadySprite.DrawOrder = (int)DisplayLayer.MapForeground;
            getReadySprite.Enabled = false;
            getReadySprite.UpdateOrder = 1;
            getReadySprite.SourceImage = myGame.TilesTexture;
            getReadySprite.SourceRectangle = new Rectangle (32, 16 * 16, 80, 32);
            getReadySprite.TargetPosition = new Vector2 (40,56);
            getReadySprite.TargetSize = new Vector2 (80,32);
            // Message sprites start hidden. Update shows them for the countdown blink, the pause
            // and the stage-clear hold, and RestartLevel hides the pause and stage-clear messages
            // again.
            getReadySprite.Visible = false;
            myGame.Components.Add(getReadySprite);
            //paused message
            pausedSprite = new SpriteGameVisual (myGame);
            pausedSprite.DrawOrder = (int)DisplayLayer.MapForeground;
            pausedSprite.Enabled = false;
            pausedSprite.UpdateOrder = 1;
            pausedSprite.SourceImage = myGame.TilesTexture;
            pausedSprite.SourceRectangle = new Rectangle (112, 16 * 16, 96, 32);
            pausedSprite.TargetPosition = new Vector2 (32,56);
            pausedSprite.TargetSize = new Vector2 (96,32);
            pausedSprite.Visible = false;
            myGame.Components.Add(pausedSprite);
            //stage clear message
            stageClearSprite = new SpriteGameVisual (myGame);
            stageClearSprite.DrawOrder = (int)DisplayLayer.MapForeground;
            stageClearSprite.Enabled = false;
            stageClearSprite.UpdateOrder = 1;
            stageClearSprite.SourceImage = myGame.TilesTexture;
            stageClearSprite.SourceRectangle = new Rectangle (112, 18 * 16, 84, 9);
            stageClearSprite.TargetPosition = new Vector2 (38,56);
            stageClearSprite.TargetSize = new Vector2 (84,9);
            stageClearSprite.Visible = false;
            myGame.Components.Add(stageClearSprite);
        }

        /// <summary>
        /// Entry point for a fresh game: level 1, three lives, zero score. It must be called before
        /// the mode becomes Ingame, because it creates the LevelManager that Update relies on.
        /// </summary>
        public void PrepareNewGame  () {
            CurrentPlayerLevel = 1;
            CurrentPlayerLives = 3;
            //levelProgressFactor -> ability to vary level difficulty
            CurrentPlayerScore = 0;
            RequestedPlayerScore = 0;

            // Restarting also captures the zeroed score as the level's starting score.
            RestartLevel ();
        }

        /// <summary>
        /// Used for a new game, after a lost life with lives remaining, and after a cleared level
        /// below the maximum. It always discards the old LevelManager and builds a new one for
        /// CurrentPlayerLevel.
        /// </summary>
        private void RestartLevel () {
            //unload old map
            levelStartPlayerScore = CurrentPlayerScore;
            if (levelManager != null) {
                // The old map's sprites are removed from the game's components before the
                // reference is dropped, so its tiles stop drawing.
                levelManager.RemoveAllMapSpritesFromComponents();
                levelManager = null;
            }
            levelManager = new LevelManager ();
            levelManager.SubPrepare(myGame, this, CurrentPlayerLevel);

            // If the level fails to load, the start and end positions keep their previous values
            // (zero on the first load), but the resets below still run.
            if (levelManager.IsValidLevelLoaded) {
                // Start and end are derived from the map size; a map 100 wide, for example, ends
                // at X 100 * 16 - 33 = 1567, Y 27.
                levelStartPosition = new Vector2 (40,levelManager.MapHeight * 4 - 10);
                levelEndPosition = new Vector2 (levelManager.MapWidth * 16 - 33, 27);

                levelManager.PlayerMapPosition = levelStartPosition;
            }

            // Starts halfway up: (34 - 0) / 2 + 0 = 17, which is band 2.
            levelManager.PlayerMapHeight = (PlayerMaxMapHeight - PlayerMinMapHeight) / 2 + PlayerMinMapHeight;
            goalReachFactor = 0;
            AllowMapScrolling = true;
            playerLeftRightFactor = 0.5f;
            AllowUserInput = false;
            // Gives a 300-frame get-ready countdown before play. Both end holds are cleared, so a
            // restart also cancels any hold in progress.
            StartLevelFrameCounter = 300;
            EndRestartLevelFrameCounter = 0;
            EndLevelOrGameActiveFrameCounter = 0;

            // Direction of travel through the level, derived from the positions computed above.
            UnitMapForward = levelEndPosition - levelStartPosition;
            UnitMapForward.Normalize();
            UnitMapRight = playerScreenRange;
            UnitMapRight.Normalize();
            GamePaused = false;

            // The pause and stage-clear messages from the previous attempt are hidden, since the
            // countdown branch does not touch them.
            if (pausedSprite.Visible) {
                pausedSprite.Visible = false;
            }
            if (stageClearSprite.Visible) {
                stageClearSprite.Visible = false;
            }
        }

        /// <summary>
        /// Called from outside to start the 180-frame hold that ends in losing a life. Because the
        /// stage-clear hold is checked first in Update, it only starts counting once that hold has
        /// finished.
        /// </summary>
        public void PlayEndHoldSequence () {
            AllowUserInput = false;
            EndRestartLevelFrameCounter = 180;
        }

        /// <summary>
        /// Ranges from 0.2 at level 1 to 1.0 at level 5.
        /// </summary>
        public float GetLevelProgressFactor () {
            return (float)CurrentPlayerLevel / MaxPlayerLevel;
        }

        /// <summary>
        /// Offsets the factor by 0.5, so the result runs from 0.7 at level 1 to 1.5 at level 5.
        /// </summary>
        public float GetLevelProgressSpeedFactor () {
            return 0.5f + GetLevelProgressFactor();
        }
    }
}
