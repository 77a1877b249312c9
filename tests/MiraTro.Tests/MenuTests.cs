/*
 * Drives the game one frame at a time through GameDriver to check the title screen, its menus, the
 * Configure toggles and the hiscore file. Each test makes and disposes its own driver. Tests read
 * private menu state by field name with GameDriver.Get and check sprites with Visible. On the
 * title, D and A move over four items that wrap: Start at 0, Help at 1, Configure at 2 and Quit at
 * 3. K picks the hovered item.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using MiraTro;
using Xunit;

namespace MiraTro.Tests
{
    public class MenuTests
    {
        /// <summary>
        /// Reads the texture back row by row and takes the middle pixel; for a 960x864 texture that
        /// is row 432, column 480, index 432 * 960 + 480 = 415200.
        /// </summary>
        private static Color CentrePixel(Texture2D texture)
        {
            Color[] pixels = new Color[texture.Width * texture.Height];
            texture.GetData(pixels);
            return pixels[(texture.Height / 2) * texture.Width + texture.Width / 2];
        }

        [Fact]
        public void StartOpensTheTitleScreenInA960x864Window()
        {
            using (GameDriver driver = new GameDriver())
            {
                driver.Game.RunOneFrame();

                Assert.Equal(GameMode.Title, driver.Game.CurrentGameMode);
                Assert.NotEmpty(driver.Game.Window.Title);
                Assert.Equal(960, driver.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(864, driver.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
                // After one frame the title image has been drawn into the background render
                // target, so the two middle pixels match.
                Assert.Equal(CentrePixel(driver.Game.TitleScreenTexture), CentrePixel(driver.Game.BackgroundRenderTarget));
            }
        }

        [Fact]
        public void TitleMenuMovesWrapsAndPlaysItsSound()
        {
            using (GameDriver driver = new GameDriver())
            {
                // From Start at 0, one right step hovers Help at 1 and swaps which items show
                // their hovered sprite.
                driver.Tap(Keys.D);
                Assert.Equal(1, GameDriver.Get<int>(driver.Ui, "mainMenuHoveredIndex"));
                Assert.True(driver.Visible(driver.Ui, "mainMenuHelpSpriteHovered"));
                Assert.False(driver.Visible(driver.Ui, "mainMenuStartSpriteHovered"));

                // A steps back to 0 and the sound is checked on that same frame. The empty Press
                // lets A go, so the next Tap is a fresh press: it wraps 0 to 3, and D then wraps 3
                // back to 0.
                driver.Press(Keys.A);
                Assert.True(driver.Played(driver.Game.MenuNavSound));
                driver.Press();
                driver.Tap(Keys.A);
                Assert.Equal(3, GameDriver.Get<int>(driver.Ui, "mainMenuHoveredIndex"));
                driver.Tap(Keys.D);
                Assert.Equal(0, GameDriver.Get<int>(driver.Ui, "mainMenuHoveredIndex"));
            }
        }

        [Fact]
        public void AHeldKeyActsOnce()
        {
            using (GameDriver driver = new GameDriver())
            {
                // Twenty frames with D held still move the hover only one step, from 0 to 1.
                driver.Hold(20, Keys.D);
                Assert.Equal(1, GameDriver.Get<int>(driver.Ui, "mainMenuHoveredIndex"));
            }
        }

        [Fact]
        public void HelpOpensAndReturnsToTheTitle()
        {
            using (GameDriver driver = new GameDriver())
            {
                // Right to Help, then K opens it with Back shown hovered; K on Back returns to the
                // title and hides that sprite.
                driver.Tap(Keys.D, Keys.K);
                Assert.Equal(GameMode.Help, driver.Game.CurrentGameMode);
                Assert.True(driver.Visible(driver.Ui, "helpMenuBackSpriteHovered"));

                driver.Tap(Keys.K);
                Assert.Equal(GameMode.Title, driver.Game.CurrentGameMode);
                Assert.False(driver.Visible(driver.Ui, "helpMenuBackSpriteHovered"));
            }
        }

        [Fact]
        public void ConfigureTogglesBothSettingsAndSilencesSoundEffects()
        {
            using (GameDriver driver = new GameDriver())
            {
                // Two right steps reach Configure at index 2 before K.
                driver.Tap(Keys.D, Keys.D, Keys.K);
                Assert.Equal(GameMode.Configure, driver.Game.CurrentGameMode);

                // The index starts on Back; down wraps to Sound effects.
                driver.Tap(Keys.S, Keys.K);
                Assert.False(driver.Game.SfxOn);
                Assert.True(driver.Visible(driver.Ui, "configureMenuSfxToggleOffSpriteHovered"));
                Assert.False(driver.Visible(driver.Ui, "configureMenuSfxToggleOnSpriteHovered"));

                // Right steps on to Music; up twice from there wraps past Sound effects to Back.
                driver.Tap(Keys.D, Keys.K);
                Assert.False(driver.Game.MusicOn);
                Assert.True(driver.Visible(driver.Ui, "configureMenuMusicToggleOffSpriteHovered"));
                driver.Tap(Keys.K);
                Assert.True(driver.Game.MusicOn);

                // With sound effects off, moving the hover plays nothing. Up from Music lands on
                // Sound effects, the empty Press lets W go, and the next up wraps to Back at 2,
                // where K returns to the title, again silently.
                driver.Press(Keys.W);
                Assert.False(driver.AnyPlayed());
                driver.Press();
                driver.Tap(Keys.W);
                Assert.Equal(2, GameDriver.Get<int>(driver.Ui, "configureMenuHoveredIndex"));
                driver.Press(Keys.K);
                Assert.Equal(GameMode.Title, driver.Game.CurrentGameMode);
                Assert.False(driver.AnyPlayed());
            }
        }

        [Fact]
        public void QuitItemClosesTheGameAndWritesTheHiscore()
        {
            using (GameDriver driver = new GameDriver("1234"))
            {
                // The hiscore was read when the driver started, so deleting the file here proves
                // the one written on quit comes from the value held in memory. A from Start wraps
                // to Quit at 3 and K picks it.
                File.Delete("hiscore.txt");
                driver.Tap(Keys.A, Keys.K);

                Assert.True(driver.Exited);
                Assert.Equal("1234", File.ReadAllText("hiscore.txt"));
            }
        }

        [Fact]
        public void HiscoreIsReadAndShownAsSevenDigits()
        {
            using (GameDriver driver = new GameDriver("4321"))
            {
                Assert.Equal(4321, driver.Game.Hiscore);
                // The hiscore shows as seven digit sprites padded with zeros on the left, so 4321
                // reads 0004321. Each glyph sits at X = 48 + digit * 8, so a 4 comes from X = 80.
                SpriteGameVisual[] digits = GameDriver.Get<SpriteGameVisual[]>(driver.Game, "playerHiscoreSprites");
                int[] expected = { 0, 0, 0, 4, 3, 2, 1 };
                for (int i = 0; i < 7; i++)
                {
                    Assert.Equal(48 + expected[i] * 8, digits[i].SourceRectangle.X);
                    Assert.True(digits[i].Visible);
                }
            }
        }

        /// <summary>
        /// A missing hiscore and text that does not parse as a number both read as 0.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("not a number")]
        public void MissingOrUnreadableHiscoreReadsAsZero(string hiscoreText)
        {
            using (GameDriver driver = new GameDriver(hiscoreText))
            {
                Assert.Equal(0, driver.Game.Hiscore);
            }
        }
    }
}
