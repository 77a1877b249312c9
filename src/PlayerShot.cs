/*
 * Builds a three-frame animated projectile from strips of the shared tiles texture. PrepareItem
 * sets the base class's playback fields, then creates one MapTileItem per frame. Each item gets
 * its own 6×4 sprite on the projectile draw layer. Every sprite is then registered as a game
 * component, and the remove override undoes that registration. Both the add and remove overrides
 * skip a null array, null items and null sprites.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace MiraTro
{
    public class PlayerShot : AnimatedMapItem
    {
        public int LifetimeFrames;

        public PlayerShot()
        {
           
        }

        public override void PrepareItem(MyGame game)
        {
            base.PrepareItem(game);

            AutoFrameAdvance = true;
            StopOnPlayComplete = false;
            IsPlaying = false;

            FrameIndex = 0;
            NosFrames = 3;

            FrameHold = 1;
            LifetimeFrames = 25;

            // The array is sized from NosFrames, so NosFrames must be set before this line.
            MapItems = new MapTileItem[NosFrames];

            for (int i = 0; i < NosFrames; i++)
            {
                MapItems[i] = new MapTileItem();

                MapItems[i].Type = MapItemType.PlayerShot;
                MapItems[i].Position = new Vector2(0, 0);
                MapItems[i].Height = 0;

                // Matches the 6×4 source rectangle and target size below, so the item's size
                // agrees with what is drawn.
                MapItems[i].PixelSize = new int[] { 6, 4 };

                MapItems[i].State = MapItemState.None;
                MapItems[i].HitPoints = 1;

                MapItems[i].Sprite = new SpriteGameVisual(myGame);
                MapItems[i].Sprite.DrawOrder = (int)DisplayLayer.MapProjectileLayer;
                MapItems[i].Sprite.Enabled = false;
                MapItems[i].Sprite.UpdateOrder = (int)UpdateOrderLayer.MapSprites;
                MapItems[i].Sprite.SourceImage = myGame.TilesTexture;
                // Frames sit side by side at y=320, six pixels apart: frame 0 starts at x=16,
                // frame 1 at 22 and frame 2 at 28.
                MapItems[i].Sprite.SourceRectangle = new Rectangle(16 + (i * 6), 320, 6, 4);
                MapItems[i].Sprite.TargetPosition = new Vector2(0, 0);
                MapItems[i].Sprite.TargetSize = new Vector2(6, 4);
                MapItems[i].Sprite.Visible = true;
            }

            // This runs after the loop, so each of the frame sprites exists when it is added.
            AddAllSpritesToComponents();
        }


        protected override void AddAllSpritesToComponents()
        {
            // Returning early lets this be called before PrepareItem has built the frames.
            if (MapItems == null)
                return;

            foreach(MapTileItem item in MapItems)
            {
                if(item != null && item.Sprite != null)
                    myGame.Components.Add(item.Sprite);
            }
        }


        /// <summary>
        /// This mirrors the add step, so it removes the same per-frame sprites from the game's
        /// components.
        /// </summary>
        protected override void RemoveAllSpritesFromComponents()
        {
            if (MapItems == null)
                return;

            foreach (MapTileItem item in MapItems)
            {
                if (item != null && item.Sprite != null)
                    myGame.Components.Remove(item.Sprite);
            }
        }
    }
}
