using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiraTro
{
    /// <summary>
    /// This is the base for drawable parts of the game, giving each one a typed MyGame reference
    /// along with default draw and update settings.
    /// </summary>
    public class GameVisual : DrawableGameComponent
    {
        // We'll keep this reference for a common area containing flags
        // useful to all objects.
        protected MyGame myGame;

        public GameVisual(Game game) : base(game)
        {
            // Keep reference to main game object for game-wide flags and variables.
            this.myGame = (MyGame)game;
            // By default, this is visible and enabled.
            this.Visible = true;
            this.Enabled = true;
            // ‘Default’ update frequency can be changed.
            this.UpdateOrder = 1;
            // The background layer is the lowest draw position, kept unless a subclass changes it.
            this.DrawOrder = (int)DisplayLayer.VisualBackground;
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
        }
    }

}
