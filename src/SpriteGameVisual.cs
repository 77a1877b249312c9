/*
 * Draws one rectangle of a source texture into a destination rectangle on the game's background
 * render target. Each Draw call sets the target, opens a sprite batch, draws and closes the batch.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MiraTro
{
    public class SpriteGameVisual : GameVisual
    {
        public Texture2D SourceImage;
        public Rectangle SourceRectangle;

        public Vector2 TargetPosition;
        public Vector2 TargetSize;


        public SpriteGameVisual(Game game) : base(game)
        {

        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // The casts truncate, so a TargetPosition.X of 10.7 becomes 10.
            Rectangle DestinationRectangle = new Rectangle((int)TargetPosition.X, (int)TargetPosition.Y, (int)TargetSize.X, (int)TargetSize.Y);

            // The target is left set after Draw returns.
            myGame.GraphicsDevice.SetRenderTarget(myGame.BackgroundRenderTarget);

            // PointClamp keeps texels sharp when the size changes, and AlphaBlend lets transparent
            // texels show what is beneath.
            myGame.SpriteBatch.Begin(SpriteSortMode.Deferred,
            BlendState.AlphaBlend, SamplerState.PointClamp,
            DepthStencilState.Default, RasterizerState.CullNone);


            // White leaves the texture's colours untinted.
            myGame.SpriteBatch.Draw(SourceImage, DestinationRectangle, SourceRectangle, Color.White);
            myGame.SpriteBatch.End();
        }
    }
}
