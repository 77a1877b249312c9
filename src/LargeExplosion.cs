/*
 * Builds a 13-frame, 32-pixel explosion animation from one row of the shared tiles texture, with
 * one MapTileItem and sprite per frame, and adds those sprites to the game's component list. The
 * level manager creates one when a shot hits an enemy structure or ground enemy, or when the
 * player is destroyed. It calls PrepareItem before setting position and height, then hides the
 * explosion, calls UnprepareItem and drops it once IsPlaying turns false.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace MiraTro
{
    public class LargeExplosion : AnimatedMapItem
    {

        public LargeExplosion() : base()
        {
        }

        public override void PrepareItem(MyGame game)
        {
            base.PrepareItem(game);
            AutoFrameAdvance = true;
            IsPlaying = true;
            StopOnPlayComplete = true;
            FrameIndex = 0;
            // Thirteen frames, each held for two steps. NosFrames also sizes MapItems and the loop
            // below, so raising it reads further along the texture row.
            NosFrames = 13;
            FrameHold = 2;

            MapItems = new MapTileItem[NosFrames];
            for (int i = 0; i < NosFrames; i++)
            {
                MapItems[i] = new MapTileItem();
                MapItems[i].Type = MapItemType.Explosion;
                MapItems[i].Position = new Vector2(0, 0);
                MapItems[i].Height = 0;
                MapItems[i].PixelSize = new int[] { 32, 32 };
                MapItems[i].State = MapItemState.None;
                MapItems[i].HitPoints = 1;

                // Sprites are built from the inherited myGame, not the game argument.
                MapItems[i].Sprite = new SpriteGameVisual(myGame);
                MapItems[i].Sprite.DrawOrder = (int)DisplayLayer.MapLayer4Sprites;
                MapItems[i].Sprite.Enabled = false;
                MapItems[i].Sprite.UpdateOrder = (int)UpdateOrderLayer.MapSprites;
                MapItems[i].Sprite.SourceImage = myGame.TilesTexture;
                // Frame i is the 32 by 32 block at x = i * 32 on the row at y 144. For example,
                // frame 5 starts at x 160, and the last frame, 12, ends at x 416.
                MapItems[i].Sprite.SourceRectangle = new Rectangle(i * 32, 144, 32, 32);
                MapItems[i].Sprite.TargetPosition = new Vector2(0, 0);
                MapItems[i].Sprite.TargetSize = new Vector2(32, 32);
                MapItems[i].Sprite.Visible = true;
            }
            AddAllSpritesToComponents();
        }

        protected override void AddAllSpritesToComponents()
        {
            // The null checks make this do nothing before PrepareItem has filled MapItems, and
            // skip any frame without a sprite.
            if (MapItems == null)
                return;
            foreach (MapTileItem mapItem in MapItems)
            {
                if (mapItem != null)
                {
                    if (mapItem.Sprite != null)
                        myGame.Components.Add(mapItem.Sprite);
                }
            }
        }

        protected override void RemoveAllSpritesFromComponents()
        {
            if (MapItems == null)
                return;
            foreach (MapTileItem mapItem in MapItems)
            {
                if (mapItem != null)
                {
                    if (mapItem.Sprite != null)
                        myGame.Components.Remove(mapItem.Sprite);
                }
            }
        }
    }
}
