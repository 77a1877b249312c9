/*
 * A straight-flying enemy shot made of three small sprites that cycle as an animation. PrepareItem
 * builds and registers the sprites, and the owner sets direction, height rate and speed. On each
 * update the owner calls Move and then the base class's UpdateBasedOnMapCenterPosition, which
 * places the sprites on screen and steps the frame. LifetimeFrames is counted down by the owner,
 * not here.
 */
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace MiraTro
{
    public class EnemyShot : AnimatedMapItem
    {
        #region fields
        public float Speed = 0.0f;
        public int LifetimeFrames;
        public Vector2 DirectionUnitVector;
        public float HeightUnitValue;
        #endregion

        public EnemyShot()
        {
        }

        #region methods
        /// <summary>
        /// Adds Speed times the unit direction to every frame's position and HeightUnitValue times
        /// Speed to its height. For example, direction (-0.6, 0.8), height rate 0 and Speed 2 move
        /// the shot by (-1.2, 1.6). Height is written directly, so the sprites' draw order is not
        /// recomputed the way SetHeight does it.
        /// </summary>
        public void Move()
        {
            for (int i = 0; i < this.NosFrames; i++)
            {
                this.MapItems[i].Position.X += this.DirectionUnitVector.X * this.Speed;
                this.MapItems[i].Position.Y += this.DirectionUnitVector.Y * this.Speed;
                this.MapItems[i].Height += this.HeightUnitValue * this.Speed;
            }
        }
        #endregion

        #region lifecycle methods
        public override void PrepareItem(MyGame game)
        {
            base.PrepareItem(game);

            //setup the specific properties for this map item, then create it's visual.
            this.AutoFrameAdvance = true;
            // With a frame hold of 1 and no stop on completion, the base update advances one frame
            // per call and wraps: 0, 1, 2, 0, and so on.
            this.StopOnPlayComplete = false;
            this.IsPlaying = false;
            this.FrameIndex = 0;
            this.NosFrames = 3;
            this.FrameHold = 1;

            this.LifetimeFrames = 120;
            this.DirectionUnitVector = new Vector2(0.0f, 0.0f);
            this.HeightUnitValue = 0.0f;
            this.Speed = 0.0f;

            //setup the map tiles.
            this.MapItems = new MapTileItem[this.NosFrames];

            //initialize our items.
            for (int i = 0; i < this.NosFrames; i++)
            {
                this.MapItems[i] = new MapTileItem();
                this.MapItems[i].Type = MapItemType.EnemyShot;
                this.MapItems[i].Position = new Vector2(0.0f, 0.0f);
                this.MapItems[i].Height = 0.0f;
                this.MapItems[i].PixelSize = new int[] { 4, 4 };
                this.MapItems[i].State = MapItemState.None;
                this.MapItems[i].HitPoints = 1;

                //setup the sprite visual.
                this.MapItems[i].Sprite = new SpriteGameVisual(myGame);
                this.MapItems[i].Sprite.DrawOrder = (int)DisplayLayer.MapProjectileLayer;
                this.MapItems[i].Sprite.Enabled = false;
                this.MapItems[i].Sprite.UpdateOrder = (int)UpdateOrderLayer.MapSprites;
                this.MapItems[i].Sprite.SourceImage = myGame.TilesTexture;
                // Frame i uses the 4x4 cell at x = 34 + 4*i, y = 320 of the tile sheet, covering x
                // 34..45 across the three frames.
                this.MapItems[i].Sprite.SourceRectangle = new Rectangle(34 + (i * 4), 320, 4, 4);
                this.MapItems[i].Sprite.TargetPosition = new Vector2(0.0f, 0.0f);
                this.MapItems[i].Sprite.TargetSize = new Vector2(4.0f, 4.0f);
                // Unlike the missile's, these sprites start visible; the owner's Show(true) then
                // hides all but the current frame.
                this.MapItems[i].Sprite.Visible = true;
            }

            this.AddAllSpritesToComponents();
        }

        protected override void AddAllSpritesToComponents()
        {
            //do nothing if map is not initialized
            if (MapItems == null)
                return;

            foreach (MapTileItem item in MapItems)
            {
                if (item != null)
                {
                    if (item.Sprite != null)
                    {
                        myGame.Components.Add(item.Sprite);
                    }
                }
            }
        }

        protected override void RemoveAllSpritesFromComponents()
        {
            //do nothing if map is not initialized
            if (MapItems == null)
                return;

            foreach (MapTileItem item in MapItems)
            {
                if (item != null)
                {
                    if (item.Sprite != null)
                    {
                        myGame.Components.Remove(item.Sprite);
                    }
                }
            }
        }
        #endregion
    }
}
