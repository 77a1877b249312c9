/*
 * A homing missile drawn with eight sprites, one per compass heading, and only the current
 * heading's sprite is shown. PrepareItem builds the sprites and registers them as game components.
 * The owner then calls Move once per update with the target's map position and height. Move
 * periodically re-aims and picks the heading frame, then steps the missile forward and steers its
 * height toward the target. Because AutoFrameAdvance is off, the frame is set only by Move's
 * heading and not by the base class's frame timer.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace MiraTro
{
    public class EnemyMissile : AnimatedMapItem
    {
        #region fields
        public float Speed = 0.0f;
        public int LifetimeFrames;
        public Vector2 DirectionUnitVector;
        public float HeightUnitValue;
        /// <summary>
        /// Number of Move calls between re-aims; with 15 the missile aims on its 1st, 16th and 31st
        /// calls and flies straight in between.
        /// </summary>
        public int SensorRate = 15;

        /// <summary>
        /// Counts down once per Move; starting at 0 makes the first Move aim at once, replacing
        /// whatever direction the spawner set.
        /// </summary>
        private int currentSensorCount = 0;
        #endregion

        public EnemyMissile()
        {
        }

        public void Move(Vector2 targetPosition, float targetHeight)
        {
            if (this.MapItems.Length == 0)
                return;

            if (this.currentSensorCount == 0)
            {
                //calc scanned normal.
                Vector2 normal = targetPosition - this.MapItems[0].Position;
                normal.Normalize();
                this.DirectionUnitVector = normal;

                // Atan2 gives -180..180 degrees, and adding 360 to negatives maps them into
                // 0..360; e.g. a normal of (0, -1) gives -90, then 270, which selects frame 3.
                double angle = Math.Atan2(normal.Y, normal.X);
                double degrees = (angle * 180.0) / (Math.PI);
                while (degrees < 0.0)
                {
                    degrees += 360.0;
                }
                while (degrees >= 360.0)
                {
                    degrees -= 360.0;
                }

                //determine the frame for the facing direction (one of 8 directions).
                if ((degrees > 337.5 && degrees <= 360.0) || (degrees >= 0.0 && degrees <= 22.5))
                {
                    // Each frame covers a 45-degree sector centred on a multiple of 45, and a
                    // boundary such as 67.5 goes to the earlier branch. For example, (1,0) is 0
                    // degrees and frame 5, (0,1) is 90 and frame 7, and (-1,0) is 180 and frame 1.
                    this.FrameIndex = 5;
                }
                else if (degrees > 22.5 && degrees <= 67.5)
                {
                    this.FrameIndex = 6;
                }
                else if (degrees >= 67.5 && degrees <= 112.5)
                {
                    this.FrameIndex = 7;
                }
                else if (degrees >= 112.5 && degrees <= 157.5)
                {
                    this.FrameIndex = 0;
                }
                else if (degrees >= 157.5 && degrees <= 202.5)
                {
                    this.FrameIndex = 1;
                }
                else if (degrees >= 202.5 && degrees <= 247.5)
                {
                    this.FrameIndex = 2;
                }
                else if (degrees >= 247.5 && degrees <= 292.5)
                {
                    this.FrameIndex = 3;
                }
                else if (degrees >= 292.5 && degrees <= 337.5)
                {
                    this.FrameIndex = 4;
                }


                //reset sensor counter.
                this.currentSensorCount = this.SensorRate;
                Debug.WriteLine("angle: " + degrees.ToString() + ", FrameIndex: " + this.FrameIndex.ToString());
            }

            // Every frame's tile item moves by the same step, so whichever sprite is shown sits in
            // the same place. The loop assumes MapItems holds NosFrames entries, as PrepareItem
            // sets up. Height moves a quarter of Speed toward the target each call; e.g. Speed 0.5
            // changes height by 0.125.
            for (int i = 0; i < this.NosFrames; i++)
            {
                this.MapItems[i].SetPosition(this.MapItems[i].GetPosition() + (this.DirectionUnitVector * this.Speed));
                if (this.MapItems[i].GetHeight() < targetHeight)
                {
                    this.MapItems[i].SetHeight(this.MapItems[i].GetHeight() + 0.25f * this.Speed);
                }
                else if (this.MapItems[i].GetHeight() > targetHeight)
                {
                    this.MapItems[i].SetHeight(this.MapItems[i].GetHeight() - 0.25f * this.Speed);
                }

            }

            // Show(true) leaves only the sprite at FrameIndex visible, so the heading just chosen
            // is the one drawn.
            this.Show(true);

            this.currentSensorCount -= 1;
        }

        public override void PrepareItem(MyGame game)
        {
            // The base call sets MapItems to null, so its own sprite registration does nothing;
            // the defaults it sets are then overwritten here.
            base.PrepareItem(game);

            //setup the specific properties for this map item, then create it's visual.
            this.AutoFrameAdvance = false;
            this.StopOnPlayComplete = false;
            this.IsPlaying = false;
            this.FrameIndex = 0;
            this.NosFrames = 8;
            this.FrameHold = 1;

            this.LifetimeFrames = 480;
            this.DirectionUnitVector = new Vector2(0.0f, 0.0f);
            this.HeightUnitValue = 0.0f;
            this.Speed = 0.0f;

            //setup the map tiles.
            this.MapItems = new MapTileItem[this.NosFrames];

            //initialize our items.
            for (int i = 0; i < this.NosFrames; i++)
            {
                this.MapItems[i] = new MapTileItem();
                this.MapItems[i].Type = MapItemType.EnemyMissile;
                this.MapItems[i].Position = new Vector2(0.0f, 0.0f);
                this.MapItems[i].Height = 0.0f;
                this.MapItems[i].PixelSize = new int[] { 16, 16 };
                this.MapItems[i].State = MapItemState.None;
                this.MapItems[i].HitPoints = 1;

                //setup the sprite visual.
                this.MapItems[i].Sprite = new SpriteGameVisual(myGame);
                this.MapItems[i].Sprite.DrawOrder = (int)DisplayLayer.MapProjectileLayer;
                this.MapItems[i].Sprite.Enabled = false;
                this.MapItems[i].Sprite.UpdateOrder = (int)UpdateOrderLayer.MapSprites;
                this.MapItems[i].Sprite.SourceImage = myGame.TilesTexture;
                // Frame i takes the 16x16 cell at x = 16*i on row y = 80 of the tile sheet, so
                // frames 0..7 span x 0..127.
                this.MapItems[i].Sprite.SourceRectangle = new Rectangle(0 + (i * 16), 80, 16, 16);
                this.MapItems[i].Sprite.TargetPosition = new Vector2(0.0f, 0.0f);
                this.MapItems[i].Sprite.TargetSize = new Vector2(16.0f, 16.0f);
                // All sprites start hidden and stay so until Show(true) is called.
                this.MapItems[i].Sprite.Visible = false;
            }

            // Registration can only happen now that MapItems exists; each sprite added here leaves
            // the components again through UnprepareItem.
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
    }
}
