/*
 * Builds a 9-frame, 8-pixel explosion animation from the shared tiles texture, with one
 * MapTileItem and sprite per frame, and registers those sprites with the game's components. The
 * level manager spawns one at the shot's own position and height, not at a tile centre, when a
 * shot strikes an indestructible tile. It disposes of the explosion through Show(false) and
 * UnprepareItem after IsPlaying turns false.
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
    public class SmallExplosion : AnimatedMapItem
    {
        public SmallExplosion() : base()
        {
        }

        public override void PrepareItem(MyGame game)
        {
            base.PrepareItem(game);
            AutoFrameAdvance = true;
            IsPlaying = true;
            StopOnPlayComplete = true;
            FrameIndex = 0;
            // Nine frames, each held two steps. NosFrames sizes MapItems and the loop, so changing
            // it moves the read along the texture row.
            NosFrames = 9;
            FrameHold = 2;

            MapItems = new MapTileItem[NosFrames];
            for (int i = 0; i < NosFrames; i++)
            {
                MapItems[i] = new MapTileItem();
                MapItems[i].Type = MapItemType.Explosion;
                MapItems[i].Position = new Vector2(0, 0);
                MapItems[i].Height = 0;
                MapItems[i].PixelSize = new int[] { 8, 8 };
                MapItems[i].State = MapItemState.None;
                MapItems[i].HitPoints = 1;

                // Sprites are built from the inherited myGame, not the game argument.
                MapItems[i].Sprite = new SpriteGameVisual(myGame);
                MapItems[i].Sprite.DrawOrder = (int)DisplayLayer.MapLayer4Sprites;
                MapItems[i].Sprite.Enabled = false;
                MapItems[i].Sprite.UpdateOrder = (int)UpdateOrderLayer.MapSprites;
                MapItems[i].Sprite.SourceImage = myGame.TilesTexture;
                // Frame i is the 8 by 8 block at x = i * 8 on the row at y 192, so the nine frames
                // together cover x 0 to 72.
                MapItems[i].Sprite.SourceRectangle = new Rectangle(i * 8, 192, 8, 8);
                MapItems[i].Sprite.TargetPosition = new Vector2(0, 0);
                MapItems[i].Sprite.TargetSize = new Vector2(8, 8);
                MapItems[i].Sprite.Visible = true;
            }
            AddAllSpritesToComponents();
        }

        protected override void AddAllSpritesToComponents()
        {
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
            // Does nothing if PrepareItem never filled MapItems, and skips any frame without a
            // sprite.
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
