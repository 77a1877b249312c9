using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;

namespace MiraTro
{
    /// <summary>
    /// Base for a map object drawn as a set of tiles, one per animation frame, that share one map
    /// position and height. Only the tile at FrameIndex is shown; subclasses fill MapItems in their
    /// own PrepareItem.
    /// </summary>
    public class AnimatedMapItem
    {
        #region fields
        protected MyGame myGame;

        public MapTileItem[] MapItems;

        public bool AutoFrameAdvance;
        public bool StopOnPlayComplete;
        public bool IsPlaying;

        public int FrameIndex;
        public int NosFrames;

        public int frameHoldCounter;
        public int FrameHold;

        public int LayerIndex;
        #endregion

        public AnimatedMapItem()
        {

        }

        /// <summary>
        /// MapItems is set to null below, so the base AddAllSpritesToComponents call here adds
        /// nothing. Subclasses must build MapItems after calling this and then register the sprites
        /// themselves.
        /// </summary>
        public virtual void PrepareItem(MyGame game)
        {
            //store our game reference.
            this.myGame = game;

            //setup the tile items.
            MapItems = null;
            AutoFrameAdvance = true;
            StopOnPlayComplete = true;
            IsPlaying = false;
            FrameIndex = 0;
            NosFrames = 0;
            frameHoldCounter = 0;
            // By default the frame advances once every 15 calls to UpdateBasedOnMapCenterPosition.
            FrameHold = 15;

            //add the sprite visuals as game components.
            AddAllSpritesToComponents();
        }

        public virtual void UnprepareItem()
        {
            // Sprites left in Components would keep updating and drawing after the item is
            // dropped.
            RemoveAllSpritesFromComponents();
        }

        /// <summary>
        /// Hides or shows the sprites. When shown, only the sprite at FrameIndex is visible. If
        /// FrameIndex is out of range, for example equal to NosFrames after a play that stops,
        /// showing hides every frame.
        /// </summary>
        public void Show(bool flag)
        {
            //do nothing if uninitialized
            if (MapItems == null)
                return;

            //iterate through our items that contain sprites and set the visibilities.
            for (int i = 0; i < MapItems.Length; i++)
            {
                if (MapItems[i].Sprite != null)
                {
                    //when setting visible to true, make sure the current frame index is the only visible frame.
                    if (flag == true)
                    {
                        if (i == FrameIndex)
                        {
                            MapItems[i].Sprite.Visible = true;
                        }
                        else
                        {
                            MapItems[i].Sprite.Visible = false;
                        }
                    }
                    else
                    {
                        MapItems[i].Sprite.Visible = false;
                    }
                }
            }
        }

        public void SetPosition(Vector2 newPosition)
        {
            //do nothing if uninitialized
            if (MapItems == null)
                return;

            //iterate through our items that contain sprites and set the position.
            for (int i = 0; i < MapItems.Length; i++)
            {
                if (MapItems[i].Sprite != null)
                {
                    // Every frame tile gets the same position, so the first tile stands for the
                    // whole item.
                    MapItems[i].Position = newPosition;
                }
            }
        }

        /// <summary>
        /// Reads only the first tile. An empty array gives Vector2.Zero.
        /// </summary>
        public Vector2 GetPosition()
        {
            //do nothing if uninitialized
            if (MapItems == null)
                return Vector2.Zero;

            //return the position of the first item.
            for (int i = 0; i < MapItems.Length; i++)
            {
                return MapItems[i].Position;
            }

            return Vector2.Zero;
        }

        public void SetHeight(float newHeight)
        {
            //do nothing if uninitialized
            if (MapItems == null)
                return;

            //iterate through our items that contain sprites and set the height.
            for (int i = 0; i < MapItems.Length; i++)
            {
                if (MapItems[i] != null)
                {
                    MapItems[i].Height = newHeight;
                    if (MapItems[i].Sprite != null)
                    {
                        // Each height band maps to a tile draw layer, so raised items draw above
                        // lower map layers.
                        MapItems[i].Sprite.DrawOrder = (int)this.FindTileLayerForHeight(MapItems[i].Height);
                    }
                }
            }
        }

        public float GetHeight()
        {
            //do nothing if uninitialized
            if (MapItems == null)
                return 0.0f;

            //return the height of the first item.
            for (int i = 0; i < MapItems.Length; i++)
            {
                return MapItems[i].Height;
            }

            return 0.0f;
        }

        public DisplayLayer GetDrawOrder()
        {
            //do nothing if uninitialized
            if (MapItems == null)
                return DisplayLayer.MapLayer0Tiles;

            //return the draw order of the first item's sprite.
            if (MapItems.Length > 0 && MapItems[0].Sprite != null)
            {
                return (DisplayLayer)MapItems[0].Sprite.DrawOrder;
            }

            return DisplayLayer.MapLayer0Tiles;
        }

        /// <summary>
        /// Converts map coordinates to the sprite's top-left screen position. The item is centred
        /// on its position and lifted up by its height. Example: position (100,50), centre (80,40),
        /// 16x16 sprite, height 7 gives (12,-5), before the anchor is added.
        /// </summary>
        public void UpdateBasedOnMapCenterPosition(Vector2 mapCenterPosition, Vector2 screenAnchorPosition)
        {
            //do nothing if uninitialized
            if (MapItems == null)
                return;

            //iterate through our items that contain sprites, calculate the screen position based on the map center position and each items position.
            for (int i = 0; i < MapItems.Length; i++)
            {
                if (MapItems[i].Sprite != null)
                {
                    //calc base screen coordinates.
                    MapItems[i].Sprite.TargetPosition.X = MapItems[i].Position.X - mapCenterPosition.X - (MapItems[i].Sprite.TargetSize.X / 2.0f);
                    MapItems[i].Sprite.TargetPosition.Y = MapItems[i].Position.Y - mapCenterPosition.Y - (MapItems[i].Sprite.TargetSize.Y / 2.0f) - MapItems[i].Height;

                    //adjust the screen coordinates to account for the screen position (which probably has an offset from zero)
                    MapItems[i].Sprite.TargetPosition.X += screenAnchorPosition.X;
                    MapItems[i].Sprite.TargetPosition.Y += screenAnchorPosition.Y;
                }
            }

            // With FrameHold 15, FrameIndex advances on every 15th call. At the end it either
            // wraps to 0 or stays at NosFrames with IsPlaying false.
            if (this.IsPlaying == true && this.AutoFrameAdvance == true)
            {
                this.frameHoldCounter += 1;
                if (this.frameHoldCounter >= this.FrameHold)
                {
                    this.frameHoldCounter = 0;
                    this.FrameIndex += 1;
                    if (this.FrameIndex >= this.NosFrames)
                    {
                        if (this.StopOnPlayComplete == true)
                        {
                            this.IsPlaying = false;
                        }
                        else
                        {
                            this.FrameIndex = 0;
                        }
                    }
                }
            }
        }

        protected virtual void AddAllSpritesToComponents()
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

        protected virtual void RemoveAllSpritesFromComponents()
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

        /// <summary>
        /// Every 7 height units is one layer: a height of 15 gives level 2. Heights of 35 or more,
        /// or of -7 and below, fall back to layer 0. Small negative heights truncate to 0.
        /// </summary>
        private DisplayLayer FindTileLayerForHeight(float height)
        {
            DisplayLayer result = DisplayLayer.MapLayer0Tiles;
            int heightLevel = (int)(height / 7.0f);
            if (heightLevel >= 0 && heightLevel <= 4)
            {
                switch (heightLevel)
                {
                    case 0:
                        {
                            result = DisplayLayer.MapLayer0Tiles;
                            break;
                        }
                    case 1:
                        {
                            result = DisplayLayer.MapLayer1Tiles;
                            break;
                        }
                    case 2:
                        {
                            result = DisplayLayer.MapLayer2Tiles;
                            break;
                        }
                    case 3:
                        {
                            result = DisplayLayer.MapLayer3Tiles;
                            break;
                        }
                    case 4:
                        {
                            result = DisplayLayer.MapLayer4Tiles;
                            break;
                        }
                }
            }

            return result;
        }
    }
}
