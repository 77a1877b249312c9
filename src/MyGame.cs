using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MiraTro
{
    public class MyGame : Game
    {
        // The main game itself.
        public GraphicsDeviceManager Graphics;

        // SpriteBatch for drawing directly to the screen.
        public SpriteBatch SpriteBatch;

        // A global screen - to keep track of which screen is currently up.
        public GameMode CurrentGameMode = GameMode.Title;
        public GameMode PreviousGameMode = GameMode.None;

        // Options the user can modify.
        public bool SfxOn = true;
        public bool MusicOn = true;

        // Graphics resources.
        public Texture2D TitleScreenTexture;
        public Texture2D HelpScreenTexture;
        public Texture2D ConfigureScreenTexture;
        public Texture2D GameWinScreenTexture;
        public Texture2D GameOverScreenTexture;
        public Texture2D IngameScreenTexture;
        public Texture2D BlankScreenTexture;
        public Texture2D TilesTexture;

        // The render target that gets scaled up to output resolution.
        public RenderTarget2D BackgroundRenderTarget;

        // Sound resources.
        public SoundEffect MenuNavSound;
        public SoundEffect MenuSelectSound;
        public SoundEffect PlayerFireShotSound;
        public SoundEffect EnemyFireShotSound;
        public SoundEffect EnemyFireMissileSound;
        public SoundEffect SmallHitSound;
        public SoundEffect MediumHitSound;
        public SoundEffect LargeHitSound;
        public SoundEffect StageClearSound;
        public SoundEffect GameWinSound;
        public SoundEffect GameLossSound;

        // The apparatus used to render the background.
        private BackgroundPlateGameVisual backgroundPlateVisual;

        // The map manager used for the current map.
        private MapManagerGameComponent mapManagerComponent;

        // Set when the application should quit.
        private bool quitGame = false;

        public int Hiscore = 0;

        // The user interface manager.
        private UiManagerGameComponent uiManagerComponent;

        // Input states.
        public bool MoveUpPressed = false;
        public bool MoveDownPressed = false;
        public bool MoveLeftPressed = false;
        public bool MoveRightPressed = false;
        public bool FirePressed = false;
        public bool PausePressed = false;
        public bool BackPressed = false;


        // UI elements to draw the player's hiscore.
        private SpriteGameVisual playerHiscoreTextSprite;
        private SpriteGameVisual[] playerHiscoreSprites = new SpriteGameVisual[7];


        public MyGame()
        {
            Graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
        }

        protected override void Initialize()
        {
            // First, read the width and height command-line arguments.
            // If there's an argument called "w", then check the rest.
            // If there is argument called "h" check that for the height.
            // If there is argument called "f" check that for full screen.
            // Command line example: "w=1920" "h=1080" "f=yes"

            int width = (6 * 160); // Default to 6x (base is 160 x 144).
            int height = (6 * 144);      // Note it'll be changed further.
            bool isFullScreen = false;

            try
            {
                string[] cliArgs = System.Environment.GetCommandLineArgs();
                if (cliArgs.Length > 1)
                {
                    for (int index = 1; index < cliArgs.Length; index++)
                    {
                        string arg = cliArgs[index];
                        if (arg.Contains("="))
                        {
                            // Only the first two parts of the split are used, so in "w=1=2"
                            // everything after the second '=' is dropped.
                            string[] kvp = arg.Split('=');
                            if (kvp[0].Equals("w"))
                            {
                                int attemptWidth = 0;
                                // A failed parse leaves 0, and 0 counts as "not given", so the
                                // default is kept. Negative numbers are passed through as they
                                // are.
                                int.TryParse(kvp[1], out attemptWidth);
                                if (attemptWidth != 0)
                                {
                                    width = attemptWidth;
                                }
                            }
                            else if (kvp[0].Equals("h"))
                            {
                                int attemptHeight = 0;
                                int.TryParse(kvp[1], out attemptHeight);
                                if (attemptHeight != 0)
                                {
                                    height = attemptHeight;
                                }
                            }
                            else if (kvp[0].Equals("f"))
                            {
                                string isFullScreenStr = kvp[1];
                                // Any value other than "yes", in any letter case, turns fullscreen
                                // off, and a later "f=" argument overrides an earlier one.
                                if (isFullScreenStr.ToLower().Equals("yes"))
                                {
                                    isFullScreen = true;
                                }
                                else
                                {
                                    isFullScreen = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Blank on purpose; the defaults are used otherwise.
            }
            finally
            {
                this.Window.Title = "Assault On Metaluna 6 - v1.0";
                this.Graphics.IsFullScreen = isFullScreen;
                this.Graphics.PreferredBackBufferWidth = width;
                this.Graphics.PreferredBackBufferHeight = height;
                // The window is sized before base.Initialize runs, because that call goes on to
                // LoadContent, which reads the back-buffer format.
                this.Graphics.ApplyChanges();
            }
            // Calls LoadContent:
            base.Initialize();
        }

        protected override void LoadContent()
        {
            SpriteBatch = new SpriteBatch(GraphicsDevice);

            // Load textures:
            TitleScreenTexture = Content.Load<Texture2D>("Images/title");
            HelpScreenTexture = Content.Load<Texture2D>("Images/help");
            ConfigureScreenTexture = Content.Load<Texture2D>("Images/configure");
            GameWinScreenTexture = Content.Load<Texture2D>("Images/game_won");
            GameOverScreenTexture = Content.Load<Texture2D>("Images/game_over");
            IngameScreenTexture = Content.Load<Texture2D>("Images/ingame");
            BlankScreenTexture = Content.Load<Texture2D>("Images/blank");
            TilesTexture = Content.Load<Texture2D>("Images/tiles1");

            // Load sounds:
            MenuNavSound = Content.Load<SoundEffect>("SoundFX/menu_nav");
            MenuSelectSound = Content.Load<SoundEffect>("SoundFX/menu_select1");
            PlayerFireShotSound = Content.Load<SoundEffect>("SoundFX/shoot6");
            EnemyFireShotSound = Content.Load<SoundEffect>("SoundFX/shoot2");
            EnemyFireMissileSound = Content.Load<SoundEffect>("SoundFX/missileShoot1");
            SmallHitSound = Content.Load<SoundEffect>("SoundFX/hit1");
            MediumHitSound = Content.Load<SoundEffect>("SoundFX/hit2");
            LargeHitSound = Content.Load<SoundEffect>("SoundFX/hit3");
            StageClearSound = Content.Load<SoundEffect>("SoundFX/stageClear3");
            GameWinSound = Content.Load<SoundEffect>("SoundFX/stageClear3");
            GameLossSound = Content.Load<SoundEffect>("SoundFX/stageClear1");

            // Set up render target that is scaled:
            BackgroundRenderTarget = new RenderTarget2D(GraphicsDevice, 160, 144, false,
                GraphicsDevice.PresentationParameters.BackBufferFormat, DepthFormat.Depth24);

            // Create visual to process the plate draw. It'll be drawn over this background.
            this.backgroundPlateVisual = new BackgroundPlateGameVisual(this);
            this.backgroundPlateVisual.Enabled = false;
            this.backgroundPlateVisual.Visible = true;
            this.Components.Add(this.backgroundPlateVisual);

            // Create component for map drawing:
            this.mapManagerComponent = new MapManagerGameComponent(this);
            this.mapManagerComponent.Enabled = true;
            this.Components.Add(this.mapManagerComponent);

            // Create and add UI manager component.
            this.uiManagerComponent = new UiManagerGameComponent(this);
            this.uiManagerComponent.Enabled = true;
            this.Components.Add(this.uiManagerComponent);

            // Load hiscore:
            Hiscore = 0;
            string strHiscore = "";

            try
            {
                // A missing or unreadable file is treated the same as a hiscore of 0.
                System.IO.StreamReader reader = new System.IO.StreamReader("hiscore.txt");
                strHiscore = reader.ReadLine();
                reader.Close();
            }
            catch (System.Exception)
            {
                // Blank on purpose.
            }
            finally
            {
                // If the line is empty, null or not a number, TryParse sets Hiscore to 0.
                Int32.TryParse(strHiscore, out Hiscore);
            }

            // Create player "hiscore" text display:
            playerHiscoreTextSprite = new SpriteGameVisual(this);
            playerHiscoreTextSprite.DrawOrder = (int)DisplayLayer.UI;
            playerHiscoreTextSprite.Enabled = false;
            playerHiscoreTextSprite.UpdateOrder = 1;
            playerHiscoreTextSprite.SourceImage = this.TilesTexture;
            playerHiscoreTextSprite.SourceRectangle = new Rectangle(32, 288, 57, 9);

            // Hiscore Text is at 22 ,4 (pixel coords)
            playerHiscoreTextSprite.TargetPosition = new Vector2(22, 4);
            playerHiscoreTextSprite.TargetSize = new Vector2(57, 9);
            playerHiscoreTextSprite.Visible = true;
            this.Components.Add(this.playerHiscoreTextSprite);

            // There are seven digit sprites, one for each decimal place of the hiscore, so scores
            // up to 9,999,999 fit.
            for (int count = 0; count <= 6; count++)
            {
                // Create score numbers.
                playerHiscoreSprites[count] = new SpriteGameVisual(this);
                playerHiscoreSprites[count].DrawOrder = (int)DisplayLayer.UI;
                playerHiscoreSprites[count].Enabled = false;
                playerHiscoreSprites[count].UpdateOrder = 1;
                playerHiscoreSprites[count].SourceImage = this.TilesTexture;
                // Note: 8 8 for not lit up, 16 8 for lit up
                playerHiscoreSprites[count].SourceRectangle = new Rectangle(48, 240, 8, 8);

                // The digits run 8 pixels apart starting at x = 82, so digit 6 sits at x = 130.
                playerHiscoreSprites[count].TargetPosition = new Vector2(82 + (count * 8), 4);
                playerHiscoreSprites[count].TargetSize = new Vector2(8, 8);
                playerHiscoreSprites[count].Visible = true;
                this.Components.Add(playerHiscoreSprites[count]);
            }

            // Positioned correctly, draw based on score:
            UpdatePlayerHiscoreDisplay();
        }

        protected override void UnloadContent()
        {
            // Save hiscore:
            System.IO.File.WriteAllText("hiscore.txt", Hiscore.ToString());
        }

        protected override void Update(GameTime gameTime)
        {
            // Read keyboard and gamepad:
            GamePadState gamePad = GamePad.GetState(PlayerIndex.One);
            KeyboardState keyboardState = Keyboard.GetState();

            this.MoveUpPressed = keyboardState.IsKeyDown(Keys.W)
                || (gamePad.DPad.Up == ButtonState.Pressed);

            this.MoveDownPressed = keyboardState.IsKeyDown(Keys.S)
                || (gamePad.DPad.Down == ButtonState.Pressed);

            this.MoveLeftPressed = keyboardState.IsKeyDown(Keys.A)
                || (gamePad.DPad.Left == ButtonState.Pressed);

            this.MoveRightPressed = keyboardState.IsKeyDown(Keys.D)
                || (gamePad.DPad.Right == ButtonState.Pressed);

            this.FirePressed = keyboardState.IsKeyDown(Keys.K) ||
                (gamePad.Buttons.A == ButtonState.Pressed);

            this.PausePressed = keyboardState.IsKeyDown(Keys.P) ||
                (gamePad.Buttons.B == ButtonState.Pressed);

            this.BackPressed = keyboardState.IsKeyDown(Keys.Escape) ||
                (gamePad.Buttons.Back == ButtonState.Pressed);

            if (this.CurrentGameMode == GameMode.Title)
            {
                // On the title screen, the back button quits the game.
                if (BackPressed || quitGame == true)
                {
                    this.Exit();
                }
            }

            // Run normal loop (the components, such as the UI manager,
            // depend on this being called).
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Game "native" resolution (where all graphics are designed):
            float nativeResWidth = 160;
            float nativeResHeight = 144;

            // Determine actual resolution on screen (might be on tablet, window, etc).
            float screenWidth = GraphicsDevice.PresentationParameters.BackBufferWidth;
            float screenHeight = GraphicsDevice.PresentationParameters.BackBufferHeight;

            // Determine the final drawing area, by letterboxing. Due to how GB
            // aspect ratio works, the width is hitting a restriction early on, which
            // prevents the height/y-axis screenspace from getting used. This will lead
            // to letterboxing. We need to make sure it's displayed in the center of the
            // window from left to right (X axis). If portrait it'll be up/down.

            float renderedWidth = screenWidth;
            float renderedHeight = screenHeight;
            int renderedLeftX = 0;
            int renderedTopY = 0;

            // Check which one is bigger. If it's width, we have room to
            // solve it by bounding x, else room for it by bounding y.
            if (screenWidth >= screenHeight)
            {
                // Solve it by this math first:
                float leftOverRatio = (screenHeight / nativeResHeight);

                // Find the width that renders at this ratio:
                renderedWidth = leftOverRatio * nativeResWidth;

                // Deduct the offset so it doesn't start at 0:
                renderedLeftX = (int)((screenWidth - renderedWidth) / 2);
            }
            else
            {
                // Solve it by this math first:
                float widthOverRatio = (screenWidth / nativeResWidth);

                // Find the height that renders at this ratio:
                renderedHeight = widthOverRatio * nativeResHeight;

                // Deduct the offset so it doesn't start at 0:
                renderedTopY = (int)((screenHeight - renderedHeight) / 2);
            }

            // Call upon regular draw (which goes through the game's component list). It comes
            // first, since the components draw into the render target that is composed below:
            base.Draw(gameTime);

            // The back buffer has to be the active target before clearing, and Clear paints the
            // letterbox bars black.
            GraphicsDevice.SetRenderTarget(null);
            GraphicsDevice.Clear(Color.Black);

            // PointClamp keeps the low-resolution pixels sharp when they are scaled up, rather
            // than blurred.
            SpriteBatch.Begin(SpriteSortMode.BackToFront,
                BlendState.AlphaBlend, SamplerState.PointClamp,
                DepthStencilState.Default, RasterizerState.CullNone);

            // Render out the render target (output buffer with our final game visuals):
            SpriteBatch.Draw(BackgroundRenderTarget,
                new Rectangle(renderedLeftX, renderedTopY, (int)renderedWidth, (int)renderedHeight),
                Color.White);

            SpriteBatch.End();
        }

        public void SwitchToGameMode(GameMode newGameMode)
        {
            // Note, do not re-initiate anything if we're
            // already in that mode. It would restart the screen
            // which would be an issue.
            if (newGameMode == this.CurrentGameMode)
            {
                return;
            }
            // Otherwise set up translation:
            this.PreviousGameMode = this.CurrentGameMode;
            this.CurrentGameMode = newGameMode;
        }

        public void SwitchToTitleScreen()
        {
            SwitchToGameMode(GameMode.Title);
            // The hiscore may have risen in play, so its digits are drawn anew.
            UpdatePlayerHiscoreDisplay();
            ShowHiscoreSprites(true);
        }

        public void StartNewGame()
        {
            ShowHiscoreSprites(false);
            // The map is prepared before the mode changes, so the Ingame screen starts with the
            // new game already set up.
            mapManagerComponent.PrepareNewGame();
            SwitchToGameMode(GameMode.Ingame);
        }

        public void SwitchToHelpScreen()
        {
            ShowHiscoreSprites(false);
            SwitchToGameMode(GameMode.Help);
        }

        public void SwitchToConfigureScreen()
        {
            ShowHiscoreSprites(false);
            SwitchToGameMode(GameMode.Configure);
        }

        public void SwitchToGameWinScreen()
        {
            ShowHiscoreSprites(false);

            if (SfxOn == true)
            {
                this.GameWinSound.Play();
            }
            SwitchToGameMode(GameMode.GameWin);
        }

        public void SwitchToGameOverScreen()
        {
            ShowHiscoreSprites(false);

            if (SfxOn == true)
            {
                this.GameLossSound.Play();
            }
            SwitchToGameMode(GameMode.GameOver);
        }

        public void QuitApplication()
        {
            quitGame = true;
        }

        private void ShowHiscoreSprites(bool flag)
        {
            // Toggle hiscore text:
            if (this.playerHiscoreTextSprite.Visible != flag)
                this.playerHiscoreTextSprite.Visible = flag;
            for (int count = 0; count <= 6; count++)
            {
                // Toggle number displays:
                if (this.playerHiscoreSprites[count].Visible != flag)
                    this.playerHiscoreSprites[count].Visible = flag;
            }
        }

        private void UpdatePlayerHiscoreDisplay()
        {
            int modifyScore = Hiscore;

            // Calculate score tile map index:
            int scorePt1 = modifyScore / 1000000;
            modifyScore -= (scorePt1 * 1000000);

            int scorePt2 = modifyScore / 100000;
            modifyScore -= (scorePt2 * 100000);

            int scorePt3 = modifyScore / 10000;
            modifyScore -= (scorePt3 * 10000);

            int scorePt4 = modifyScore / 1000;
            modifyScore -= (scorePt4 * 1000);

            int scorePt5 = modifyScore / 100;
            modifyScore -= (scorePt5 * 100);

            int scorePt6 = modifyScore / 10;
            modifyScore -= (scorePt6 * 10);

            int scorePt7 = modifyScore;
            // Note: 8 8 for not lit up, 16 8 for lit up
            // Top left corner for numbers 48 , 240
            playerHiscoreSprites[0].SourceRectangle.X = 48 + (scorePt1 * 8);
            playerHiscoreSprites[1].SourceRectangle.X = 48 + (scorePt2 * 8);
            playerHiscoreSprites[2].SourceRectangle.X = 48 + (scorePt3 * 8);
            playerHiscoreSprites[3].SourceRectangle.X = 48 + (scorePt4 * 8);
            playerHiscoreSprites[4].SourceRectangle.X = 48 + (scorePt5 * 8);
            playerHiscoreSprites[5].SourceRectangle.X = 48 + (scorePt6 * 8);
            playerHiscoreSprites[6].SourceRectangle.X = 48 + (scorePt7 * 8);
        }
    }
}
