/*
 * Drives the menu screens. It builds every button sprite once, then on each Update reads the
 * directional and fire inputs that MyGame exposes, moves a hovered index, runs the chosen action,
 * and decides which sprites are visible for the current GameMode. Each button exists as a normal
 * sprite and a hovered sprite stacked at the same position, and hover is drawn by showing one and
 * hiding the other. Input is edge-triggered through a single latch (lastMenuInputKey plus
 * lastMenuInputReleased) shared by all screens, so one press does one thing. The Show methods
 * reveal or hide whole screens, and the Update display methods then pick the normal or hovered
 * sprite of each pair.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace MiraTro
{
    /// <summary>
    /// Owns 21 sprite components and draws nothing itself, since it is a plain GameComponent;
    /// everything it shows comes from switching those sprites' Visible flags. Screen state lives in
    /// MyGame (CurrentGameMode, SfxOn, MusicOn), which this class reads every frame and changes
    /// only by flipping the two flags or calling the Start, Switch and Quit methods.
    /// </summary>
    class UiManagerGameComponent : GameComponent
    {
        /// <summary>
        /// Typed reference to the owning game, cast once in the constructor. Every input flag,
        /// sound, texture and mode change goes through it, so construction throws
        /// InvalidCastException if the game passed in is not a MyGame.
        /// </summary>
        protected MyGame myGame;

        /// <summary>
        /// Main menu buttons, with one normal and one hovered sprite per button. While the title
        /// screen is current, UpdateMainMenuDisplay leaves exactly one sprite of each pair shown,
        /// so each pair reads as a single button whose look depends on which sprite is visible.
        /// </summary>
        private SpriteGameVisual mainMenuStartSpriteNormal;
        private SpriteGameVisual mainMenuStartSpriteHovered;
        private SpriteGameVisual mainMenuHelpSpriteNormal;
        private SpriteGameVisual mainMenuHelpSpriteHovered;
        private SpriteGameVisual mainMenuConfigureSpriteNormal;
        private SpriteGameVisual mainMenuConfigureSpriteHovered;
        private SpriteGameVisual mainMenuQuitSpriteNormal;
        private SpriteGameVisual mainMenuQuitSpriteHovered;

        /// <summary>
        /// Help, game over and game win each offer only Back, so each holds just a hovered sprite,
        /// because a lone option is always the highlighted one. They are three separate objects,
        /// and each is switched only by its own screen's Show method.
        /// </summary>
        private SpriteGameVisual helpMenuBackSpriteHovered;

        private SpriteGameVisual gameOverMenuBackSpriteHovered;

        private SpriteGameVisual gameWinMenuBackSpriteHovered;

        /// <summary>
        /// Configure screen: each toggle has four sprites (Off or On, each normal or hovered)
        /// stacked at one position, and UpdateConfigureMenuDisplay leaves at most one of the four
        /// visible. The Back pair works like a main menu pair.
        /// </summary>
        private SpriteGameVisual configureMenuSfxToggleOffSpriteNormal;
        private SpriteGameVisual configureMenuSfxToggleOffSpriteHovered;
        private SpriteGameVisual configureMenuSfxToggleOnSpriteNormal;
        private SpriteGameVisual configureMenuSfxToggleOnSpriteHovered;
        private SpriteGameVisual configureMenuMusicToggleOffSpriteNormal;
        private SpriteGameVisual configureMenuMusicToggleOffSpriteHovered;
        private SpriteGameVisual configureMenuMusicToggleOnSpriteNormal;
        private SpriteGameVisual configureMenuMusicToggleOnSpriteHovered;
        private SpriteGameVisual configureMenuBackSpriteNormal;
        private SpriteGameVisual configureMenuBackSpriteHovered;

        /// <summary>
        /// Records which input closed the latch. Each value except None matches one branch of the
        /// release check at the top of Update.
        /// </summary>
        private enum KeysPressedLast { None, MoveUpPressedLast, MoveDownPressedLast, MoveLeftPressedLast, MoveRightPressedLast, FirePressedLast, PausePressedLast, BackPressedLast}
        /// <summary>
        /// Set together with lastMenuInputReleased whenever a menu press is accepted, and cleared
        /// together with it when that same input is let go.
        /// </summary>
        private KeysPressedLast lastMenuInputKey = KeysPressedLast.None;
        /// <summary>
        /// True means the next press may act. Every action branch requires it and sets it false
        /// before doing anything else, so a held key acts on its first frame only instead of
        /// repeating on every Update.
        /// </summary>
        private bool lastMenuInputReleased = true;
        /// <summary>
        /// Main menu choice: 0 Start, 1 Help, 2 Configure, 3 Quit, matching the left-to-right
        /// sprite positions at x 44, 62, 80 and 98. It wraps in both directions and is not reset
        /// when the title screen is entered again, so the last choice stays highlighted.
        /// </summary>
        private int mainMenuHoveredIndex = 0;
        /// <summary>
        /// Configure choice: 0 SFX toggle, 1 music toggle, 2 Back. Starting at 2 puts the highlight
        /// on Back the first time the screen opens, and like the main menu index it keeps its value
        /// between visits.
        /// </summary>
        private int configureMenuHoveredIndex = 2;

        /// <summary>
        /// Builds every menu sprite up front and registers each one with the game, so screens are
        /// never created or destroyed later, only shown or hidden. Every block sets the same
        /// properties; only the source rectangle and the target position differ between sprites.
        /// </summary>
        public UiManagerGameComponent(Game game)
            : base(game)
        {
            // Cast
            myGame = (MyGame)game;

            // Initialize variables
            this.Enabled = true;
            // With UpdateOrder First this component updates before the sprites, which use 1. The
            // sprites are created with Enabled false, so they only draw and never update.
            this.UpdateOrder = (int)UpdateOrderLayer.First;

            // Create visual info
            mainMenuStartSpriteNormal = new SpriteGameVisual(game);
            // All menu sprites share the UI layer. Overlapping pairs are told apart by Visible,
            // not by draw order.
            mainMenuStartSpriteNormal.DrawOrder = (int)DisplayLayer.UI;
            mainMenuStartSpriteNormal.Enabled = false;
            mainMenuStartSpriteNormal.UpdateOrder = 1;
            // TilesTexture is read here during construction only, and this class never sets
            // SourceImage again, so the sprites get whatever TilesTexture holds at this moment.
            mainMenuStartSpriteNormal.SourceImage = myGame.TilesTexture;
            // Buttons are 16 by 13 pixel cells of the tile texture. Normal variants come from the
            // row at y 208 and hovered variants from y 224 at the same x, so the two sprites of a
            // button differ only in source Y.
            mainMenuStartSpriteNormal.SourceRectangle = new Rectangle(0, 208, 16, 13);
            mainMenuStartSpriteNormal.TargetPosition = new Vector2(44.0f, 100.0f);
            mainMenuStartSpriteNormal.TargetSize = new Vector2(16.0f, 13.0f);
            // Every sprite starts visible. The first Update calls each Show method with true or
            // false, so by the end of it any screen that is not current is hidden.
            mainMenuStartSpriteNormal.Visible = true;
            // Registered with Game.Components so the game draws it; the field kept here is used
            // only to flip Visible.
            myGame.Components.Add(mainMenuStartSpriteNormal);

            mainMenuStartSpriteHovered = new SpriteGameVisual(game);
            mainMenuStartSpriteHovered.DrawOrder = (int)DisplayLayer.UI;
            mainMenuStartSpriteHovered.Enabled = false;
            mainMenuStartSpriteHovered.UpdateOrder = 1;
            mainMenuStartSpriteHovered.SourceImage = myGame.TilesTexture;
            mainMenuStartSpriteHovered.SourceRectangle = new Rectangle(0, 224, 16, 13);
            mainMenuStartSpriteHovered.TargetPosition = new Vector2(44.0f, 100.0f);
            mainMenuStartSpriteHovered.TargetSize = new Vector2(16.0f, 13.0f);
            mainMenuStartSpriteHovered.Visible = true;
            myGame.Components.Add(mainMenuStartSpriteHovered);

            mainMenuHelpSpriteNormal = new SpriteGameVisual(game);
            mainMenuHelpSpriteNormal.DrawOrder = (int)DisplayLayer.UI;
            mainMenuHelpSpriteNormal.Enabled = false;
            mainMenuHelpSpriteNormal.UpdateOrder = 1;
            mainMenuHelpSpriteNormal.SourceImage = myGame.TilesTexture;
            mainMenuHelpSpriteNormal.SourceRectangle = new Rectangle(64, 208, 16, 13);
            // Buttons sit 18 pixels apart on the row at y 100 (44, 62, 80, 98), so the
            // 16-pixel-wide sprites leave a 2-pixel gap between neighbours.
            mainMenuHelpSpriteNormal.TargetPosition = new Vector2(62.0f, 100.0f);
            mainMenuHelpSpriteNormal.TargetSize = new Vector2(16.0f, 13.0f);
            mainMenuHelpSpriteNormal.Visible = true;
            myGame.Components.Add(mainMenuHelpSpriteNormal);

            mainMenuHelpSpriteHovered = new SpriteGameVisual(game);
            mainMenuHelpSpriteHovered.DrawOrder = (int)DisplayLayer.UI;
            mainMenuHelpSpriteHovered.Enabled = false;
            mainMenuHelpSpriteHovered.UpdateOrder = 1;
            mainMenuHelpSpriteHovered.SourceImage = myGame.TilesTexture;
            mainMenuHelpSpriteHovered.SourceRectangle = new Rectangle(64, 224, 16, 13);
            mainMenuHelpSpriteHovered.TargetPosition = new Vector2(62.0f, 100.0f);
            mainMenuHelpSpriteHovered.TargetSize = new Vector2(16.0f, 13.0f);
            mainMenuHelpSpriteHovered.Visible = true;
            myGame.Components.Add(mainMenuHelpSpriteHovered);

            mainMenuConfigureSpriteNormal = new SpriteGameVisual(game);
            mainMenuConfigureSpriteNormal.DrawOrder = (int)DisplayLayer.UI;
            mainMenuConfigureSpriteNormal.Enabled = false;
            mainMenuConfigureSpriteNormal.UpdateOrder = 1;
            mainMenuConfigureSpriteNormal.SourceImage = myGame.TilesTexture;
            // Texture columns do not follow screen order: Configure comes from x 48 and Quit from
            // x 32, yet they sit third and fourth on screen.
            mainMenuConfigureSpriteNormal.SourceRectangle = new Rectangle(48, 208, 16, 13);
            mainMenuConfigureSpriteNormal.TargetPosition = new Vector2(80.0f, 100.0f);
            mainMenuConfigureSpriteNormal.TargetSize = new Vector2(16.0f, 13.0f);
            mainMenuConfigureSpriteNormal.Visible = true;
            myGame.Components.Add(mainMenuConfigureSpriteNormal);

            mainMenuConfigureSpriteHovered = new SpriteGameVisual(game);
            mainMenuConfigureSpriteHovered.DrawOrder = (int)DisplayLayer.UI;
            mainMenuConfigureSpriteHovered.Enabled = false;
            mainMenuConfigureSpriteHovered.UpdateOrder = 1;
            mainMenuConfigureSpriteHovered.SourceImage = myGame.TilesTexture;
            mainMenuConfigureSpriteHovered.SourceRectangle = new Rectangle(48, 224, 16, 13);
            mainMenuConfigureSpriteHovered.TargetPosition = new Vector2(80.0f, 100.0f);
            mainMenuConfigureSpriteHovered.TargetSize = new Vector2(16.0f, 13.0f);
            mainMenuConfigureSpriteHovered.Visible = true;
            myGame.Components.Add(mainMenuConfigureSpriteHovered);

            mainMenuQuitSpriteNormal = new SpriteGameVisual(game);
            mainMenuQuitSpriteNormal.DrawOrder = (int)DisplayLayer.UI;
            mainMenuQuitSpriteNormal.Enabled = false;
            mainMenuQuitSpriteNormal.UpdateOrder = 1;
            mainMenuQuitSpriteNormal.SourceImage = myGame.TilesTexture;
            mainMenuQuitSpriteNormal.SourceRectangle = new Rectangle(32, 208, 16, 13);
            mainMenuQuitSpriteNormal.TargetPosition = new Vector2(98.0f, 100.0f);
            mainMenuQuitSpriteNormal.TargetSize = new Vector2(16.0f, 13.0f);
            mainMenuQuitSpriteNormal.Visible = true;
            myGame.Components.Add(mainMenuQuitSpriteNormal);

            mainMenuQuitSpriteHovered = new SpriteGameVisual(game);
            mainMenuQuitSpriteHovered.DrawOrder = (int)DisplayLayer.UI;
            mainMenuQuitSpriteHovered.Enabled = false;
            mainMenuQuitSpriteHovered.UpdateOrder = 1;
            mainMenuQuitSpriteHovered.SourceImage = myGame.TilesTexture;
            mainMenuQuitSpriteHovered.SourceRectangle = new Rectangle(32, 224, 16, 13);
            mainMenuQuitSpriteHovered.TargetPosition = new Vector2(98.0f, 100.0f);
            mainMenuQuitSpriteHovered.TargetSize = new Vector2(16.0f, 13.0f);
            mainMenuQuitSpriteHovered.Visible = true;
            myGame.Components.Add(mainMenuQuitSpriteHovered);


            // The source cell at x 16, y 224 is the same hovered Back cell the configure screen
            // uses, and the target (72, 112) is the same spot, so every Back button looks and sits
            // alike.
            helpMenuBackSpriteHovered = new SpriteGameVisual(game);
            helpMenuBackSpriteHovered.DrawOrder = (int)DisplayLayer.UI;
            helpMenuBackSpriteHovered.Enabled = false;
            helpMenuBackSpriteHovered.UpdateOrder = 1;
            helpMenuBackSpriteHovered.SourceImage = myGame.TilesTexture;
            helpMenuBackSpriteHovered.SourceRectangle = new Rectangle(16, 224, 16, 13);
            helpMenuBackSpriteHovered.TargetPosition = new Vector2(72.0f, 112.0f);
            helpMenuBackSpriteHovered.TargetSize = new Vector2(16.0f, 13.0f);
            helpMenuBackSpriteHovered.Visible = true;
            myGame.Components.Add(helpMenuBackSpriteHovered);


            // Built like the help Back sprite; only ShowBackButtonSpriteForGameOverMode changes
            // its visibility.
            gameOverMenuBackSpriteHovered = new SpriteGameVisual(game);
            gameOverMenuBackSpriteHovered.DrawOrder = (int)DisplayLayer.UI;
            gameOverMenuBackSpriteHovered.Enabled = false;
            gameOverMenuBackSpriteHovered.UpdateOrder = 1;
            gameOverMenuBackSpriteHovered.SourceImage = myGame.TilesTexture;
            gameOverMenuBackSpriteHovered.SourceRectangle = new Rectangle(16, 224, 16, 13);
            gameOverMenuBackSpriteHovered.TargetPosition = new Vector2(72.0f, 112.0f);
            gameOverMenuBackSpriteHovered.TargetSize = new Vector2(16.0f, 13.0f);
            gameOverMenuBackSpriteHovered.Visible = true;
            myGame.Components.Add(gameOverMenuBackSpriteHovered);

            // Built the same way again for the game win screen, and only
            // ShowBackButtonSpriteForGameWinMode changes its visibility.
            gameWinMenuBackSpriteHovered = new SpriteGameVisual(game);
            gameWinMenuBackSpriteHovered.DrawOrder = (int)DisplayLayer.UI;
            gameWinMenuBackSpriteHovered.Enabled = false;
            gameWinMenuBackSpriteHovered.UpdateOrder = 1;
            gameWinMenuBackSpriteHovered.SourceImage = myGame.TilesTexture;
            gameWinMenuBackSpriteHovered.SourceRectangle = new Rectangle(16, 224, 16, 13);
            gameWinMenuBackSpriteHovered.TargetPosition = new Vector2(72.0f, 112.0f);
            gameWinMenuBackSpriteHovered.TargetSize = new Vector2(16.0f, 13.0f);
            gameWinMenuBackSpriteHovered.Visible = true;
            myGame.Components.Add(gameWinMenuBackSpriteHovered);


            // SFX toggle: the Off states come from column x 80 and the On states from x 96. All
            // four SFX sprites sit at (105, 56), and UpdateConfigureMenuDisplay leaves at most one
            // of them visible.
            configureMenuSfxToggleOffSpriteNormal = new SpriteGameVisual(game);
            configureMenuSfxToggleOffSpriteNormal.DrawOrder = (int)DisplayLayer.UI;
            configureMenuSfxToggleOffSpriteNormal.Enabled = false;
            configureMenuSfxToggleOffSpriteNormal.UpdateOrder = 1;
            configureMenuSfxToggleOffSpriteNormal.SourceImage = myGame.TilesTexture;
            configureMenuSfxToggleOffSpriteNormal.SourceRectangle = new Rectangle(80, 208, 16, 13);
            configureMenuSfxToggleOffSpriteNormal.TargetPosition = new Vector2(105.0f, 56.0f);
            configureMenuSfxToggleOffSpriteNormal.TargetSize = new Vector2(16.0f, 13.0f);
            configureMenuSfxToggleOffSpriteNormal.Visible = true;
            myGame.Components.Add(configureMenuSfxToggleOffSpriteNormal);

            configureMenuSfxToggleOffSpriteHovered = new SpriteGameVisual(game);
            configureMenuSfxToggleOffSpriteHovered.DrawOrder = (int)DisplayLayer.UI;
            configureMenuSfxToggleOffSpriteHovered.Enabled = false;
            configureMenuSfxToggleOffSpriteHovered.UpdateOrder = 1;
            configureMenuSfxToggleOffSpriteHovered.SourceImage = myGame.TilesTexture;
            configureMenuSfxToggleOffSpriteHovered.SourceRectangle = new Rectangle(80, 224, 16, 13);
            configureMenuSfxToggleOffSpriteHovered.TargetPosition = new Vector2(105.0f, 56.0f);
            configureMenuSfxToggleOffSpriteHovered.TargetSize = new Vector2(16.0f, 13.0f);
            configureMenuSfxToggleOffSpriteHovered.Visible = true;
            myGame.Components.Add(configureMenuSfxToggleOffSpriteHovered);

            configureMenuSfxToggleOnSpriteNormal = new SpriteGameVisual(game);
            configureMenuSfxToggleOnSpriteNormal.DrawOrder = (int)DisplayLayer.UI;
            configureMenuSfxToggleOnSpriteNormal.Enabled = false;
            configureMenuSfxToggleOnSpriteNormal.UpdateOrder = 1;
            configureMenuSfxToggleOnSpriteNormal.SourceImage = myGame.TilesTexture;
            configureMenuSfxToggleOnSpriteNormal.SourceRectangle = new Rectangle(96, 208, 16, 13);
            configureMenuSfxToggleOnSpriteNormal.TargetPosition = new Vector2(105.0f, 56.0f);
            configureMenuSfxToggleOnSpriteNormal.TargetSize = new Vector2(16.0f, 13.0f);
            configureMenuSfxToggleOnSpriteNormal.Visible = true;
            myGame.Components.Add(configureMenuSfxToggleOnSpriteNormal);

            configureMenuSfxToggleOnSpriteHovered = new SpriteGameVisual(game);
            configureMenuSfxToggleOnSpriteHovered.DrawOrder = (int)DisplayLayer.UI;
            configureMenuSfxToggleOnSpriteHovered.Enabled = false;
            configureMenuSfxToggleOnSpriteHovered.UpdateOrder = 1;
            configureMenuSfxToggleOnSpriteHovered.SourceImage = myGame.TilesTexture;
            configureMenuSfxToggleOnSpriteHovered.SourceRectangle = new Rectangle(96, 224, 16, 13);
            configureMenuSfxToggleOnSpriteHovered.TargetPosition = new Vector2(105.0f, 56.0f);
            configureMenuSfxToggleOnSpriteHovered.TargetSize = new Vector2(16.0f, 13.0f);
            configureMenuSfxToggleOnSpriteHovered.Visible = true;
            myGame.Components.Add(configureMenuSfxToggleOnSpriteHovered);

            // The music toggle reuses the SFX toggle's Off and On cells and differs only in target
            // Y, 90 instead of 56, which places it 34 pixels lower.
            configureMenuMusicToggleOffSpriteNormal = new SpriteGameVisual(game);
            configureMenuMusicToggleOffSpriteNormal.DrawOrder = (int)DisplayLayer.UI;
            configureMenuMusicToggleOffSpriteNormal.Enabled = false;
            configureMenuMusicToggleOffSpriteNormal.UpdateOrder = 1;
            configureMenuMusicToggleOffSpriteNormal.SourceImage = myGame.TilesTexture;
            configureMenuMusicToggleOffSpriteNormal.SourceRectangle = new Rectangle(80, 208, 16, 13);
            configureMenuMusicToggleOffSpriteNormal.TargetPosition = new Vector2(105.0f, 90.0f);
            configureMenuMusicToggleOffSpriteNormal.TargetSize = new Vector2(16.0f, 13.0f);
            configureMenuMusicToggleOffSpriteNormal.Visible = true;
            myGame.Components.Add(configureMenuMusicToggleOffSpriteNormal);

            configureMenuMusicToggleOffSpriteHovered = new SpriteGameVisual(game);
            configureMenuMusicToggleOffSpriteHovered.DrawOrder = (int)DisplayLayer.UI;
            configureMenuMusicToggleOffSpriteHovered.Enabled = false;
            configureMenuMusicToggleOffSpriteHovered.UpdateOrder = 1;
            configureMenuMusicToggleOffSpriteHovered.SourceImage = myGame.TilesTexture;
            configureMenuMusicToggleOffSpriteHovered.SourceRectangle = new Rectangle(80, 224, 16, 13);
            configureMenuMusicToggleOffSpriteHovered.TargetPosition = new Vector2(105.0f, 90.0f);
            configureMenuMusicToggleOffSpriteHovered.TargetSize = new Vector2(16.0f, 13.0f);
            configureMenuMusicToggleOffSpriteHovered.Visible = true;
            myGame.Components.Add(configureMenuMusicToggleOffSpriteHovered);

            configureMenuMusicToggleOnSpriteNormal = new SpriteGameVisual(game);
            configureMenuMusicToggleOnSpriteNormal.DrawOrder = (int)DisplayLayer.UI;
            configureMenuMusicToggleOnSpriteNormal.Enabled = false;
            configureMenuMusicToggleOnSpriteNormal.UpdateOrder = 1;
            configureMenuMusicToggleOnSpriteNormal.SourceImage = myGame.TilesTexture;
            configureMenuMusicToggleOnSpriteNormal.SourceRectangle = new Rectangle(96, 208, 16, 13);
            configureMenuMusicToggleOnSpriteNormal.TargetPosition = new Vector2(105.0f, 90.0f);
            configureMenuMusicToggleOnSpriteNormal.TargetSize = new Vector2(16.0f, 13.0f);
            configureMenuMusicToggleOnSpriteNormal.Visible = true;
            myGame.Components.Add(configureMenuMusicToggleOnSpriteNormal);

            configureMenuMusicToggleOnSpriteHovered = new SpriteGameVisual(game);
            configureMenuMusicToggleOnSpriteHovered.DrawOrder = (int)DisplayLayer.UI;
            configureMenuMusicToggleOnSpriteHovered.Enabled = false;
            configureMenuMusicToggleOnSpriteHovered.UpdateOrder = 1;
            configureMenuMusicToggleOnSpriteHovered.SourceImage = myGame.TilesTexture;
            configureMenuMusicToggleOnSpriteHovered.SourceRectangle = new Rectangle(96, 224, 16, 13);
            configureMenuMusicToggleOnSpriteHovered.TargetPosition = new Vector2(105.0f, 90.0f);
            configureMenuMusicToggleOnSpriteHovered.TargetSize = new Vector2(16.0f, 13.0f);
            configureMenuMusicToggleOnSpriteHovered.Visible = true;
            myGame.Components.Add(configureMenuMusicToggleOnSpriteHovered);

            // Back choice (index 2) at (72, 112), with the normal sprite from y 208 and the
            // hovered one from y 224, like the main menu buttons.
            configureMenuBackSpriteNormal = new SpriteGameVisual(game);
            configureMenuBackSpriteNormal.DrawOrder = (int)DisplayLayer.UI;
            configureMenuBackSpriteNormal.Enabled = false;
            configureMenuBackSpriteNormal.UpdateOrder = 1;
            configureMenuBackSpriteNormal.SourceImage = myGame.TilesTexture;
            configureMenuBackSpriteNormal.SourceRectangle = new Rectangle(16, 208, 16, 13);
            configureMenuBackSpriteNormal.TargetPosition = new Vector2(72.0f, 112.0f);
            configureMenuBackSpriteNormal.TargetSize = new Vector2(16.0f, 13.0f);
            configureMenuBackSpriteNormal.Visible = true;
            myGame.Components.Add(configureMenuBackSpriteNormal);

            configureMenuBackSpriteHovered = new SpriteGameVisual(game);
            configureMenuBackSpriteHovered.DrawOrder = (int)DisplayLayer.UI;
            configureMenuBackSpriteHovered.Enabled = false;
            configureMenuBackSpriteHovered.UpdateOrder = 1;
            configureMenuBackSpriteHovered.SourceImage = myGame.TilesTexture;
            configureMenuBackSpriteHovered.SourceRectangle = new Rectangle(16, 224, 16, 13);
            configureMenuBackSpriteHovered.TargetPosition = new Vector2(72.0f, 112.0f);
            configureMenuBackSpriteHovered.TargetSize = new Vector2(16.0f, 13.0f);
            configureMenuBackSpriteHovered.Visible = true;
            myGame.Components.Add(configureMenuBackSpriteHovered);
        }

        /// <summary>
        /// Runs once per frame in two phases: first reopen the input latch if the key that closed
        /// it was released, then handle each screen section in a fixed order (title, help, game
        /// over, game win, configure). Each section re-reads CurrentGameMode, so if an action in
        /// one section changes the mode, later sections see the new mode within the same call.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            #region Watch menu input keys
            // Only the input that closed the latch can reopen it; other inputs are ignored
            // meanwhile. Example: hold Fire, then press Right, and nothing happens. When Fire is
            // let go this block reopens the latch, and because Right is still down, the title
            // section below moves the highlight in that same Update.
            if (lastMenuInputKey == KeysPressedLast.MoveUpPressedLast && !myGame.MoveUpPressed && !lastMenuInputReleased)
            {
                lastMenuInputKey = KeysPressedLast.None;
                lastMenuInputReleased = true;
            }
            else if (lastMenuInputKey == KeysPressedLast.MoveDownPressedLast && !myGame.MoveDownPressed && !lastMenuInputReleased)
            {
                lastMenuInputKey = KeysPressedLast.None;
                lastMenuInputReleased = true;
            }
            else if (lastMenuInputKey == KeysPressedLast.MoveLeftPressedLast && !myGame.MoveLeftPressed && !lastMenuInputReleased)
            {
                lastMenuInputKey = KeysPressedLast.None;
                lastMenuInputReleased = true;
            }
            else if (lastMenuInputKey == KeysPressedLast.MoveRightPressedLast && !myGame.MoveRightPressed && !lastMenuInputReleased)
            {
                lastMenuInputKey = KeysPressedLast.None;
                lastMenuInputReleased = true;
            }
            else if (lastMenuInputKey == KeysPressedLast.FirePressedLast && !myGame.FirePressed && !lastMenuInputReleased)
            {
                lastMenuInputKey = KeysPressedLast.None;
                lastMenuInputReleased = true;
            }
            else if (lastMenuInputKey == KeysPressedLast.PausePressedLast && !myGame.PausePressed && !lastMenuInputReleased)
            {
                lastMenuInputKey = KeysPressedLast.None;
                lastMenuInputReleased = true;
            }
            else if (lastMenuInputKey == KeysPressedLast.BackPressedLast && !myGame.BackPressed && !lastMenuInputReleased)
            {
                lastMenuInputKey = KeysPressedLast.None;
                lastMenuInputReleased = true;
            }
            #endregion

            #region Watch keys for title screen
            // The title screen handles Fire first and navigation second. Fire closes the latch
            // before the arrow checks run, so pressing Fire and an arrow together selects the
            // current item and ignores the arrow.
            if (myGame.CurrentGameMode == GameMode.Title)
            {
                // Allow selection to change
                if (myGame.FirePressed && lastMenuInputReleased)
                {
                    // The latch must close before the action runs. If the called method changes
                    // CurrentGameMode, the section for the new screen checks FirePressed again
                    // later in this same Update, and the closed latch stops the one press from
                    // acting there too. The latch also stays closed until Fire is released, so
                    // still holding Fire after returning to the title does not start a game.
                    lastMenuInputKey = KeysPressedLast.FirePressedLast;
                    lastMenuInputReleased = false;

                    if (myGame.SfxOn)
                    {
                        myGame.MenuSelectSound.Play();
                    }

                    // The item is chosen by the hovered index. A value outside 0 to 3 would match
                    // no branch, but the wrapping below keeps the index in range.
                    if (mainMenuHoveredIndex == 0)
                    {
                        myGame.StartNewGame();
                    }
                    else if (mainMenuHoveredIndex == 1)
                    {
                        myGame.SwitchToHelpScreen();
                    }
                    else if (mainMenuHoveredIndex == 2)
                    {
                        myGame.SwitchToConfigureScreen();
                    }
                    else if (mainMenuHoveredIndex == 3)
                    {
                        myGame.QuitApplication();
                    }
                }

                // The main menu moves horizontally only; Up and Down are not read on this screen.
                // With both arrows held, Right wins because Left sits in the else branch.
                if (myGame.MoveRightPressed && lastMenuInputReleased)
                {
                    lastMenuInputKey = KeysPressedLast.MoveRightPressedLast;
                    lastMenuInputReleased = false;

                    if (myGame.SfxOn)
                    {
                        myGame.MenuNavSound.Play();
                    }

                    // Wraps past the end: from 3 (Quit), Right gives 4, which resets to 0 (Start).
                    mainMenuHoveredIndex += 1;
                    if (mainMenuHoveredIndex > 3)
                    {
                        mainMenuHoveredIndex = 0;
                    }

                    UpdateMainMenuDisplay();
                }
                else if (myGame.MoveLeftPressed && lastMenuInputReleased)
                {
                    lastMenuInputKey = KeysPressedLast.MoveLeftPressedLast;
                    lastMenuInputReleased = false;

                    if (myGame.SfxOn)
                    {
                        myGame.MenuNavSound.Play();
                    }

                    // Wraps before the start: from 0 (Start), Left gives -1, which resets to 3
                    // (Quit).
                    mainMenuHoveredIndex -= 1;
                    if (mainMenuHoveredIndex < 0)
                    {
                        mainMenuHoveredIndex = 3;
                    }

                    UpdateMainMenuDisplay();
                }

                // Called every frame while the title screen is current, not only on entry. It
                // reveals all eight sprites, and UpdateMainMenuDisplay then hides the inactive
                // sprite of each pair, so the visible buttons match mainMenuHoveredIndex by the
                // end of the section.
                ShowSpritesForTitleMode(true);
            }
            else
            {
                // In any other mode all eight main menu sprites are hidden. This also runs every
                // frame, so the title buttons disappear on the first Update that starts outside
                // Title.
                ShowSpritesForTitleMode(false);
            }
            #endregion

            #region Watch keys for help mode
            // Help, game over and game win each offer only Back. Fire, gated by the same latch,
            // returns to the title screen, and arrows are not read.
            if (myGame.CurrentGameMode == GameMode.Help)
            {
                // Allow selection to change
                if (myGame.FirePressed && lastMenuInputReleased)
                {
                    lastMenuInputKey = KeysPressedLast.FirePressedLast;
                    lastMenuInputReleased = false;

                    if (myGame.SfxOn)
                    {
                        myGame.MenuSelectSound.Play();
                    }

                    myGame.SwitchToTitleScreen();
                }

                // Help's own Back sprite follows the mode every frame: shown while in Help, hidden
                // otherwise.
                ShowBackButtonSpriteForHelpMode(true);
            }
            else
            {
                ShowBackButtonSpriteForHelpMode(false);
            }
            #endregion

            #region Watch keys for game over mode
            // Same handling as the help screen, for GameMode.GameOver and its own Back sprite.
            if (myGame.CurrentGameMode == GameMode.GameOver)
            {
                // Allow selection to change
                if (myGame.FirePressed && lastMenuInputReleased)
                {
                    lastMenuInputKey = KeysPressedLast.FirePressedLast;
                    lastMenuInputReleased = false;

                    if (myGame.SfxOn)
                    {
                        myGame.MenuSelectSound.Play();
                    }

                    myGame.SwitchToTitleScreen();
                }

                ShowBackButtonSpriteForGameOverMode(true);
            }
            else
            {
                ShowBackButtonSpriteForGameOverMode(false);
            }
            #endregion

            #region Watch keys for game win mode
            // Same handling again, for GameMode.GameWin and its own Back sprite.
            if (myGame.CurrentGameMode == GameMode.GameWin)
            {
                // Allow selection to change
                if (myGame.FirePressed && lastMenuInputReleased)
                {
                    lastMenuInputKey = KeysPressedLast.FirePressedLast;
                    lastMenuInputReleased = false;

                    if (myGame.SfxOn)
                    {
                        myGame.MenuSelectSound.Play();
                    }

                    myGame.SwitchToTitleScreen();
                }

                ShowBackButtonSpriteForGameWinMode(true);
            }
            else
            {
                ShowBackButtonSpriteForGameWinMode(false);
            }
            #endregion

            #region Watch keys for configuration mode
            // The configure screen reads all four arrows: Up and Left step the highlight back,
            // Down and Right step it forward, over three items with wrapping. Fire acts on the
            // hovered item.
            if (myGame.CurrentGameMode == GameMode.Configure)
            {
                // Allow selection to change
                if (myGame.FirePressed && lastMenuInputReleased)
                {
                    lastMenuInputKey = KeysPressedLast.FirePressedLast;
                    lastMenuInputReleased = false;

                    // The select sound checks SfxOn before the toggle below runs. Turning SFX off
                    // therefore still plays the click, while turning it on plays nothing because
                    // SfxOn is still false at this point.
                    if (myGame.SfxOn)
                    {
                        myGame.MenuSelectSound.Play();
                    }

                    // Toggling only flips the flag. The sprites for the new state appear because
                    // ShowSpritesForConfigurationMode(true), at the end of this section, calls
                    // UpdateConfigureMenuDisplay in the same Update.
                    if (configureMenuHoveredIndex == 0)
                    {
                        myGame.SfxOn = !myGame.SfxOn;
                    }
                    else if (configureMenuHoveredIndex == 1)
                    {
                        myGame.MusicOn = !myGame.MusicOn;
                    }
                    else if (configureMenuHoveredIndex == 2)
                    {
                        myGame.SwitchToTitleScreen();
                    }
                }

                // Only one arrow acts per press; the else-if chain gives Up priority, then Down,
                // then Left, then Right.
                if (myGame.MoveUpPressed && lastMenuInputReleased)
                {
                    lastMenuInputKey = KeysPressedLast.MoveUpPressedLast;
                    lastMenuInputReleased = false;

                    if (myGame.SfxOn)
                    {
                        myGame.MenuNavSound.Play();
                    }

                    // From 0 (SFX), Up gives -1, which resets to 2 (Back). Starting from Back, one
                    // Up reaches the music toggle and a second reaches the SFX toggle.
                    configureMenuHoveredIndex -= 1;
                    if (configureMenuHoveredIndex < 0)
                    {
                        configureMenuHoveredIndex = 2;
                    }

                    UpdateConfigureMenuDisplay();
                }
                else if (myGame.MoveDownPressed && lastMenuInputReleased)
                {
                    lastMenuInputKey = KeysPressedLast.MoveDownPressedLast;
                    lastMenuInputReleased = false;

                    if (myGame.SfxOn)
                    {
                        myGame.MenuNavSound.Play();
                    }

                    // From 2 (Back), Down gives 3, which resets to 0 (SFX).
                    configureMenuHoveredIndex += 1;
                    if (configureMenuHoveredIndex > 2)
                    {
                        configureMenuHoveredIndex = 0;
                    }

                    UpdateConfigureMenuDisplay();
                }
                else if (myGame.MoveLeftPressed && lastMenuInputReleased)
                {
                    // Left moves back exactly like Up, and Right below moves forward like Down, so
                    // horizontal input also walks this vertical list.
                    lastMenuInputKey = KeysPressedLast.MoveLeftPressedLast;
                    lastMenuInputReleased = false;

                    if (myGame.SfxOn)
                    {
                        myGame.MenuNavSound.Play();
                    }

                    configureMenuHoveredIndex -= 1;
                    if (configureMenuHoveredIndex < 0)
                    {
                        configureMenuHoveredIndex = 2;
                    }

                    UpdateConfigureMenuDisplay();
                }
                else if (myGame.MoveRightPressed && lastMenuInputReleased)
                {
                    lastMenuInputKey = KeysPressedLast.MoveRightPressedLast;
                    lastMenuInputReleased = false;

                    if (myGame.SfxOn)
                    {
                        myGame.MenuNavSound.Play();
                    }

                    configureMenuHoveredIndex += 1;
                    if (configureMenuHoveredIndex > 2)
                    {
                        configureMenuHoveredIndex = 0;
                    }

                    UpdateConfigureMenuDisplay();
                }

                // Runs every frame in Configure: all ten sprites are made visible, then
                // UpdateConfigureMenuDisplay narrows them to one per toggle plus one Back sprite.
                // The result reflects both the hovered index and the current SfxOn and MusicOn
                // values.
                ShowSpritesForConfigurationMode(true);
            }
            else
            {
                // Outside Configure, all ten configure sprites are hidden every frame.
                ShowSpritesForConfigurationMode(false);
            }
            #endregion

            base.Update(gameTime);
        }

        /// <summary>
        /// Reveals or hides the whole main menu. With true it sets all eight sprites visible and
        /// then calls UpdateMainMenuDisplay, which hides the non-hovered sprite of each pair. With
        /// false every sprite is hidden and the hovered index is left as it is for the next visit.
        /// Both steps happen inside one Update, so the all-eight-visible state is never drawn.
        /// </summary>
        private void ShowSpritesForTitleMode(bool flag)
        {
            if (mainMenuStartSpriteNormal.Visible != flag)
            {
                mainMenuStartSpriteNormal.Visible = flag;
            }
            
            if (mainMenuStartSpriteHovered.Visible != flag)
            {
                mainMenuStartSpriteHovered.Visible = flag;
            }
            
            if (mainMenuHelpSpriteNormal.Visible != flag)
            {
                mainMenuHelpSpriteNormal.Visible = flag;
            }
            
            if (mainMenuHelpSpriteHovered.Visible != flag)
            {
                mainMenuHelpSpriteHovered.Visible = flag;
            }
            
            if (mainMenuConfigureSpriteNormal.Visible != flag)
            {
                mainMenuConfigureSpriteNormal.Visible = flag;
            }
            
            if (mainMenuConfigureSpriteHovered.Visible != flag)
            {
                mainMenuConfigureSpriteHovered.Visible = flag;
            }
            
            if (mainMenuQuitSpriteNormal.Visible != flag)
            {
                mainMenuQuitSpriteNormal.Visible = flag;
            }
            
            if (mainMenuQuitSpriteHovered.Visible != flag)
            {
                mainMenuQuitSpriteHovered.Visible = flag;
            }

            if (flag)
            {
                UpdateMainMenuDisplay();
            }
        }

        /// <summary>
        /// Single-sprite screens need no hover logic: the Back sprite is simply on while its mode
        /// is current.
        /// </summary>
        private void ShowBackButtonSpriteForHelpMode(bool flag)
        {
            if (helpMenuBackSpriteHovered.Visible != flag)
            {
                helpMenuBackSpriteHovered.Visible = flag;
            }
        }

        /// <summary>
        /// Same rule for the game over screen's Back sprite.
        /// </summary>
        private void ShowBackButtonSpriteForGameOverMode(bool flag)
        {
            if (gameOverMenuBackSpriteHovered.Visible != flag)
            {
                gameOverMenuBackSpriteHovered.Visible = flag;
            }
        }
        
        /// <summary>
        /// Same rule for the game win screen's Back sprite.
        /// </summary>
        private void ShowBackButtonSpriteForGameWinMode(bool flag)
        {
            if (gameWinMenuBackSpriteHovered.Visible != flag)
            {
                gameWinMenuBackSpriteHovered.Visible = flag;
            }
        }

        /// <summary>
        /// Same pattern as ShowSpritesForTitleMode for the ten configure sprites. The checks cover
        /// all four states of both toggles and both Back variants. With true, the call to
        /// UpdateConfigureMenuDisplay then cuts the set down to three visible sprites.
        /// </summary>
        private void ShowSpritesForConfigurationMode(bool flag)
        {
            if (configureMenuSfxToggleOffSpriteNormal.Visible != flag)
            {
                configureMenuSfxToggleOffSpriteNormal.Visible = flag;
            }

            if (configureMenuSfxToggleOffSpriteHovered.Visible != flag)
            {
                configureMenuSfxToggleOffSpriteHovered.Visible = flag;
            }

            if (configureMenuMusicToggleOffSpriteNormal.Visible != flag)
            {
                configureMenuMusicToggleOffSpriteNormal.Visible = flag;
            }

            if (configureMenuMusicToggleOffSpriteNormal.Visible != flag)
            {
                configureMenuMusicToggleOffSpriteNormal.Visible = flag;
            }

            if (configureMenuSfxToggleOnSpriteNormal.Visible != flag)
            {
                configureMenuSfxToggleOnSpriteNormal.Visible = flag;
            }

            if (configureMenuSfxToggleOnSpriteHovered.Visible != flag)
            {
                configureMenuSfxToggleOnSpriteHovered.Visible = flag;
            }

            if (configureMenuMusicToggleOffSpriteNormal.Visible != flag)
            {
                configureMenuMusicToggleOffSpriteNormal.Visible = flag;
            }

            if (configureMenuMusicToggleOffSpriteHovered.Visible != flag)
            {
                configureMenuMusicToggleOffSpriteHovered.Visible = flag;
            }

            if (configureMenuMusicToggleOnSpriteNormal.Visible != flag)
            {
                configureMenuMusicToggleOnSpriteNormal.Visible = flag;
            }

            if (configureMenuMusicToggleOnSpriteHovered.Visible != flag)
            {
                configureMenuMusicToggleOnSpriteHovered.Visible = flag;
            }

            if (configureMenuBackSpriteNormal.Visible != flag)
            {
                configureMenuBackSpriteNormal.Visible = flag;
            }

            if (configureMenuBackSpriteHovered.Visible != flag)
            {
                configureMenuBackSpriteHovered.Visible = flag;
            }

            if (flag)
            {
                UpdateConfigureMenuDisplay();
            }
        }

        /// <summary>
        /// Shows exactly one sprite per button: the hovered variant at the index and the normal
        /// variant everywhere else. Example: index 2 shows Start, Help and Quit as normal and
        /// Configure as hovered, four sprites out of eight.
        /// </summary>
        private void UpdateMainMenuDisplay()
        {
            mainMenuStartSpriteNormal.Visible = mainMenuHoveredIndex == 0 ? false : true;
            mainMenuStartSpriteHovered.Visible = mainMenuHoveredIndex == 0 ? true : false;

            mainMenuHelpSpriteNormal.Visible = mainMenuHoveredIndex == 1 ? false : true;
            mainMenuHelpSpriteHovered.Visible = mainMenuHoveredIndex == 1 ? true : false;

            mainMenuConfigureSpriteNormal.Visible = mainMenuHoveredIndex == 2 ? false : true;
            mainMenuConfigureSpriteHovered.Visible = mainMenuHoveredIndex == 2 ? true : false;

            mainMenuQuitSpriteNormal.Visible = mainMenuHoveredIndex == 3 ? false : true;
            mainMenuQuitSpriteHovered.Visible = mainMenuHoveredIndex == 3 ? true : false;
        }

        /// <summary>
        /// Picks one sprite per row from up to four. The setting chooses the On or Off pair, the
        /// hovered index chooses normal or hovered within that pair, and the other pair is hidden
        /// outright. Example: with SfxOn false, MusicOn true and index 1, it shows SFX Off normal,
        /// Music On hovered and Back normal.
        /// </summary>
        private void UpdateConfigureMenuDisplay()
        {
            if (myGame.SfxOn)
            {
                configureMenuSfxToggleOnSpriteNormal.Visible = configureMenuHoveredIndex == 0 ? false : true;
                configureMenuSfxToggleOnSpriteHovered.Visible = configureMenuHoveredIndex == 0 ? true : false;
                configureMenuSfxToggleOffSpriteNormal.Visible = false;
                configureMenuSfxToggleOffSpriteHovered.Visible = false;
            }
            else
            {
                configureMenuSfxToggleOffSpriteNormal.Visible = configureMenuHoveredIndex == 0 ? false : true;
                configureMenuSfxToggleOffSpriteHovered.Visible = configureMenuHoveredIndex == 0 ? true : false;
                configureMenuSfxToggleOnSpriteNormal.Visible = false;
                configureMenuSfxToggleOnSpriteHovered.Visible = false;
            }

            if (myGame.MusicOn)
            {
                configureMenuMusicToggleOnSpriteNormal.Visible = configureMenuHoveredIndex == 1 ? false : true;
                configureMenuMusicToggleOnSpriteHovered.Visible = configureMenuHoveredIndex == 1 ? true : false;
                configureMenuMusicToggleOffSpriteNormal.Visible = false;
                configureMenuMusicToggleOffSpriteHovered.Visible = false;
            }
            else
            {
                configureMenuMusicToggleOffSpriteNormal.Visible = configureMenuHoveredIndex == 1 ? false : true;
                configureMenuMusicToggleOffSpriteHovered.Visible = configureMenuHoveredIndex == 1 ? true : false;
                configureMenuMusicToggleOnSpriteNormal.Visible = false;
                configureMenuMusicToggleOnSpriteHovered.Visible = false;
            }

            // Back has no setting behind it, so only the index decides between its two sprites.
            configureMenuBackSpriteNormal.Visible = configureMenuHoveredIndex == 2 ? false : true;
            configureMenuBackSpriteHovered.Visible = configureMenuHoveredIndex == 2 ? true : false;
        }
    }
}
