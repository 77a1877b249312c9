using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace MiraTro
{
    // The tile position is the position of the center, on the X/Y plane of
    // the entity. Height is handled by having an exact copy, but offset
    // Y position, such that the tile's height also appears in Y coordinate.

    // The visual itself should be handled with a sprite - meaning width can
    // be additionally stored with the actual sprite itself, but we do need
    // width and depth for collisions (to find another entity).

    // Width (8px), depth (4px) and height are stored in pixels.

    // Position as Vector2 is in world coordinates *in pixels*. We do not
    // have fractional pixels in this game.

    // An important consideration is that collisions will be between things
    // on the same X/Y plane, but with different heights (and widths).

    // If an entity jumps for example, another map tile will be at the
    // position underneath two places. It's a kind of flat ruleset. Having
    // multiple tiles at the same X/Y position is okay, but only for
    // purely graphical purposes to draw the bottom of the tile in between
    // those other tiles, which seem on a higher plane.

    public class MapTileItem
    {
        // The visual element that is associated with this tile. It draws
        // the resting surface of this tile to allow walking on it.
        public SpriteGameVisual Sprite;

        // The position of the map tile in world coordinates.
        public Vector2 Position;

        // Height of the tile (in pixels).
        public float Height;

        // The width and depth of a tile, in pixels.
        public int[] PixelSize;

        // Type of this map tile.
        public MapItemType Type;

        // The tileset tile number, if it is a tile.
        public int TileNr;

        // Current state.
        public MapItemState State;

        // Hit points, if breakable.
        public int HitPoints;

        // X coordinate in map x,y,height coordinate system.
        public int XCoordinate;

        // Y coordinate in map x,y,height coordinate system.
        public int YCoordinate;

        // Index of the layer this tile belongs to.
        public int LayerIndex;


        // Constructs a new map tile item.
        public MapTileItem()
        {
            // By default there is no entity reference.
            this.Sprite = null;

            this.Position = new Vector2(0, 0);
            this.Height = 0; // Otherwise could be considered 'unset'.

            // Holds width then depth, in that order.
            this.PixelSize = new int[2] { 0, 0 };
            this.Type = MapItemType.Empty;

            // -1 stands for "no tileset tile", because 0 is a real tile number.
            this.TileNr = -1;

            this.State = MapItemState.None;

            // Starts at 1 so that a breakable tile needs at least one hit before it gives way.
            this.HitPoints = 1; // Default, could be changed!

            this.XCoordinate = 0;
            this.YCoordinate = 0;

            this.LayerIndex = 0;
        }

        // Set the position of this tile.
        public void SetPosition(Vector2 newPosition)
        {
            this.Position = newPosition;
        }

        // Gets the current position of this map tile.
        public Vector2 GetPosition()
        {
            return this.Position;
        }

        // Sets the new height; also updates draw order.
        public void SetHeight(float newHeight)
        {
            this.Height = newHeight;

            // Layer depth can be updated if there is a graphics sprite.
            if (Sprite != null)
            {
                // The draw order is only refreshed here, so a sprite attached after SetHeight
                // keeps its old order until the height is set again.
                this.Sprite.DrawOrder
                    = (int)FindTileLayerForHeight(this.Height);
            }
        }

        // Gets the 3d height of this entity.
        public float GetHeight()
        {
            return Height;
        }

        // Returns draw order (per a built-in XNA method for quickly sorting
        // components when they need to be drawn in front or behind one another).
        public DisplayLayer GetDrawOrder()
        {
            if (Sprite != null)
                return (DisplayLayer)Sprite.DrawOrder;
            // Tiles without a sprite report the lowest tile layer, which matches the default that
            // FindTileLayerForHeight falls back to.
            return DisplayLayer.MapLayer0Tiles; // Needs a default.
        }

        // Uses position of map center to anchor position of this tile (to
        // its sprite) to properly render the tile on-screen.
        public void UpdateBasedOnMapCenterPosition(Vector2 mapCenterPosition,
            Vector2 screenAnchorPosition)
        {
            // A tile without a sprite has nothing to place on screen, so its target position is
            // left alone.
            if (this.Sprite != null)
            {
                // Anchor based on target
                this.Sprite.TargetPosition.X = this.Position.X - mapCenterPosition.X
                    - this.Sprite.TargetSize.X / 2 + 8;

                // Height however is simply subtracted from vertical Y height:
                this.Sprite.TargetPosition.Y = this.Position.Y - mapCenterPosition.Y
                    - this.Sprite.TargetSize.Y / 2 - this.Height + 12;

                // Also the screen anchor position itself is added:
                this.Sprite.TargetPosition.X += screenAnchorPosition.X;
                // The screen anchor is added last, so the map-relative offset works out the same
                // wherever the view is anchored on screen.
                this.Sprite.TargetPosition.Y += screenAnchorPosition.Y;
            }
        }

        // Returns what draw order (into the stack) should be given to a tile.
        private DisplayLayer FindTileLayerForHeight(float height)
        {
            DisplayLayer layer = DisplayLayer.MapLayer0Tiles;

            // Check which layer this should be drawn in, so it has the proper
            // abstract depth (regular graphical depth can't be used because
            // part of it is needed for sprite order on processing updates).

            int layerNr = (int)(height / 7);
            // The layer is the height divided by 7 and truncated, so heights 0 to 6 give layer 0
            // and 28 to 34 give layer 4. Negative heights down to -6 also truncate to 0, and
            // anything outside 0 to 4 keeps the MapLayer0Tiles default.
            if (layerNr >= 0 && layerNr <= 4) // Between 0 and 4.
            {
                switch (layerNr)
                {
                    case 0:
                        layer = DisplayLayer.MapLayer0Tiles;
                        break;
                    case 1:
                        layer = DisplayLayer.MapLayer1Tiles;
                        break;
                    case 2:
                        layer = DisplayLayer.MapLayer2Tiles;
                        break;
                    case 3:
                        layer = DisplayLayer.MapLayer3Tiles;
                        break;
                    case 4:
                        layer = DisplayLayer.MapLayer4Tiles;
                        break;
                }
            }

            return layer;
        }

    }

}
