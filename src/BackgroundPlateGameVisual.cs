/*
 * Draws one full-screen background image into the game's background render target on each Draw
 * call. The image is chosen from the game's current mode unless DoBlankScreen asks for the blank
 * texture. Everything it reads (textures, sprite batch, render target and mode) lives on the
 * shared game object. Its own state is only the blank flag and the fixed top-left draw position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace MiraTro
{
    internal class BackgroundPlateGameVisual : GameVisual
    {
        #region fields
        /// <summary>
        /// When true, the blank texture is drawn whatever the game mode is; the flag is read afresh
        /// on every Draw, so a change shows on the next frame.
        /// </summary>
        public bool DoBlankScreen = false;

        /// <summary>
        /// Every background is drawn with its top-left corner at the render target's origin, at the
        /// texture's own size.
        /// </summary>
        private Vector2 screenPos = new Vector2(0.0f, 0.0f);
        #endregion

        public BackgroundPlateGameVisual(Game game)
            : base(game)
        {

        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // Everything drawn below goes into BackgroundRenderTarget rather than the back buffer;
            // this method does not switch the target back afterwards.
            myGame.GraphicsDevice.SetRenderTarget(myGame.BackgroundRenderTarget);

            myGame.SpriteBatch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend, SamplerState.PointClamp, DepthStencilState.Default, RasterizerState.CullNone);

            if (DoBlankScreen == true)
            {
                myGame.SpriteBatch.Draw(myGame.BlankScreenTexture, screenPos, Color.White);
            }
            else
            {
                // A mode with no case here falls to default and draws nothing, though the batch is
                // still begun and ended.
                switch (myGame.CurrentGameMode)
                {
                    case GameMode.Title:
                        {
                            myGame.SpriteBatch.Draw(myGame.TitleScreenTexture, screenPos, Color.White);
                            break;
                        }
                    case GameMode.Configure:
                        {
                            myGame.SpriteBatch.Draw(myGame.ConfigureScreenTexture, screenPos, Color.White);
                            break;
                        }
                    case GameMode.GameOver:
                        {
                            myGame.SpriteBatch.Draw(myGame.GameOverScreenTexture, screenPos, Color.White);
                            break;
                        }
                    case GameMode.GameWin:
                        {
                            myGame.SpriteBatch.Draw(myGame.GameWinScreenTexture, screenPos, Color.White);
                            break;
                        }
                    case GameMode.Help:
                        {
                            myGame.SpriteBatch.Draw(myGame.HelpScreenTexture, screenPos, Color.White);
                            break;
                        }
                    case GameMode.Ingame:
                        {
                            myGame.SpriteBatch.Draw(myGame.IngameScreenTexture, screenPos, Color.White);
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }

            myGame.SpriteBatch.End();
        }
    }
}
