using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

#if EDITORTOOLS
using System.Windows.Forms;
#endif

using System.Xml;
using System.Xml.Linq;

namespace MiraTro
{
    public class LevelManager
    {
        public MyGame MyGame;
        public MapManagerGameComponent MyManager;
        private XmlDocument doc; //tiled generate tmx xml format
        private bool isValidLevelLoaded = false;
        public bool IsValidLevelLoaded {
            get { return isValidLevelLoaded; }
        }
        public int MapWidth = 0;
        public int MapHeight = 0;
        public Vector2 MapScreenCenterAnchorPosition = new Vector2(48, 123);
        public Vector2 PlayerMapPosition = new Vector2(8, 8);
        public Vector2 PlayerOffsetMapPosition = new Vector2(0, 0);
        public float PlayerMapHeight;
        public float PlayerShotSpeed = 4.0f;

        private int[][] mapBinaryData = new int[5][]; //one view level (layers)
        private int maxShotFrameInterval = 30;
        private int shotFrameInterval = 0;
        private int craterTileNr = 7;
        public MapTileItem[] MapTileItems = null;
        private List<PlayerShot> playerShots = new List<PlayerShot>();
        private List<LargeExplosion> largeExplosions = new List<LargeExplosion>();
        private List<MediumExplosion> mediumExplosions = new List<MediumExplosion>();
        private List<SmallExplosion> smallExplosions = new List<SmallExplosion>();
        private List<GroundEnemy> groundEnemyList = new List<GroundEnemy>();

        public LevelManager()
        {
            isValidLevelLoaded = false;
        }

        public void SubPrepare(MyGame game, MapManagerGameComponent manager, int levelNr)
        {
            MyGame = game;
            MyManager = manager;
            // The levels are copied beside the program, so they are found wherever it is started
            // from.
            string filename = System.IO.Path.Combine(AppContext.BaseDirectory, "Levels", string.Format("level{0}.tmx", levelNr));
            LoadXmlFile(filename);
        }

        public void SubUnprepare()
        {
            foreach (MapTileItem mapItem in MapTileItems ?? new MapTileItem[0])
            {
                if (mapItem != null)
                {
                    if (mapItem.Sprite != null)
                        MyGame.Components.Remove(mapItem.Sprite);
                }
            }

            foreach (PlayerShot playerShot in playerShots)
            {
                playerShot.Show(false);
                playerShot.UnprepareItem();
            }
            foreach (PlayerShot playerShot in playerShots)
            {
                playerShot.Show(false);
                playerShot.UnprepareItem();
            }
            foreach (LargeExplosion largeExplosion in largeExplosions)
            {
                largeExplosion.Show(false);
                largeExplosion.UnprepareItem();
            }
            foreach (MediumExplosion mediumExplosion in mediumExplosions)
            {
                mediumExplosion.Show(false);
                mediumExplosion.UnprepareItem();
            }
            foreach (SmallExplosion smallExplosion in smallExplosions)
            {
                smallExplosion.Show(false);
                smallExplosion.UnprepareItem();
            }
            foreach (GroundEnemy groundEnemy in groundEnemyList)
            {
                groundEnemy.Unprepare();
            }
        }

        public void SubUpdate()
        {
            if (MyManager.GamePaused)
                return;
            
            if (MyGame.CurrentGameMode == GameMode.Ingame && MyManager.AllowUserInput)
            {
                if (shotFrameInterval == 0)
                {
                    if (MyManager.AllowUserInput && MyGame.FirePressed)
                    {
                        shotFrameInterval = maxShotFrameInterval;
                        SpawnPlayerShot(PlayerOffsetMapPosition, PlayerMapHeight);
                        if (MyGame.SfxOn)
                        {
                            MyGame.PlayerFireShotSound.Play();
                        }
                    }
                }
                else
                {
                    if (shotFrameInterval > 0)
                        shotFrameInterval--;
                }

                CheckPlayerMapCollision();
                HandleGroundEnemy();
            }

            UpdateMapBasedOnMapCenterPosition();
            UpdatePlayerShotBasedOnMapCenterPosition();
            UpdateLargeExplosionBasedOnMapCenterPosition();
            UpdateMediumExplosionBasedOnMapCenterPosition();
            UpdateSmallExplosionBasedOnMapCenterPosition();
        }

        private int ReadMapTileNr(int layer, int x, int y)
        {
            return mapBinaryData[layer][(y * MapWidth) + x];
        }

        private void SetMapTileNr(int tileNr, int layer, int x, int y)
        {
            mapBinaryData[layer][(y * MapWidth) + x] = tileNr;
        }

        private MapItemType ReadMapItemTypeFromTileNr(int layer, int x, int y)
        {
            // 0 - 63 = floor
            // 64 - 127 = undestructable
            // 128 - 191 = enemy stationary
            // 192 - 255 = enemy ground
            // 256 - 319 = enemy air
            // 320 - have had meaning, but not used

            int tileNr = ReadMapTileNr(layer, x, y);
            if (tileNr >= 0 && tileNr <= 63)
            {
                return MapItemType.Floor;
            }
            else if (tileNr >= 64 && tileNr <= 127)
            {
                return MapItemType.IndestructableTile;
            }
            else if (tileNr >= 128 && tileNr <= 191)
            {
                return MapItemType.EnemyStructure;
            }
            else if (tileNr >= 192 && tileNr <= 255)
            {
                return MapItemType.EnemyGround;
            }
            else if (tileNr >= 256 && tileNr <= 319)
            {
                return MapItemType.EnemyAir;
            }
            else
                return MapItemType.Empty;
        }

        private int FindNearestMapTileToPositionAndHeight(Vector2 position, float height, ref float finalMinDistance)
        {
            int nearestMapTileItemIndex = -1;
            float minDistance = int.MaxValue;
            float nearestHeightDiff = int.MaxValue;
            if (!isValidLevelLoaded)
                return -1;

            for (int i = 0; i < MapTileItems.Length; i++)
            {
                MapTileItem mapTile = MapTileItems[i];
                if (mapTile == null)
                    continue;
                if (mapTile.Type == MapItemType.Empty)
                    continue;
                Vector2 diff = mapTile.Position;
                diff.X += 8;
                diff.Y += 12;
                diff -= position;
                float distance = diff.Length();
                float heightDiff = Math.Abs(mapTile.Height - height);
                if (distance < minDistance)
                {
                    nearestMapTileItemIndex = i;
                    minDistance = distance;
                    nearestHeightDiff = heightDiff;
                }
                else if (distance == minDistance)
                {
                    if (heightDiff < nearestHeightDiff)
                    {
                        nearestMapTileItemIndex = i;
                        minDistance = distance;
                        nearestHeightDiff = heightDiff;
                    }
                }
            }

            finalMinDistance = minDistance;
            return nearestMapTileItemIndex;
        }

        private DisplayLayer FindTileLayerForHeight(float height)
        {
            DisplayLayer tileLayer = DisplayLayer.MapLayer0Tiles;
            int heightLayer = (int)(height / 7);
            if (heightLayer >= 0 && heightLayer <= 4)
            {
                switch (heightLayer)
                {
                    case 0:
                        tileLayer = DisplayLayer.MapLayer0Tiles;
                        break;
                    case 1:
                        tileLayer = DisplayLayer.MapLayer1Tiles;
                        break;
                    case 2:
                        tileLayer = DisplayLayer.MapLayer2Tiles;
                        break;
                    case 3:
                        tileLayer = DisplayLayer.MapLayer3Tiles;
                        break;
                    case 4:
                        tileLayer = DisplayLayer.MapLayer4Tiles;
                        break;
                }
            }
            return tileLayer;
        }

        public void DestroyPlayer()
        {
            foreach (GroundEnemy itemEnemy in groundEnemyList)
            {
                itemEnemy.Unprepare();
            }

            SpawnLargeExplosion(PlayerOffsetMapPosition, PlayerMapHeight);
            if (MyGame.SfxOn)
            {
                MyGame.LargeHitSound.Play();
            }

            MyManager.PlayEndHoldSequence();
        }

        private void CheckPlayerMapCollision ()
        {
            //find nearest map tile
            float minDistance = 0;
            int nearestMapTileIndex = FindNearestMapTileToPositionAndHeight(PlayerOffsetMapPosition, PlayerMapHeight, ref minDistance);
            if (nearestMapTileIndex == -1)
                return;

            MapTileItem nearestMapTile = MapTileItems[nearestMapTileIndex];

            float heightDiff = Math.Abs(PlayerMapHeight - MapTileItems[nearestMapTileIndex].Height);
            if (nearestMapTile.Type != MapItemType.Floor
                && heightDiff <= 4)  //7 is full layer height unit
            {
                DestroyPlayer();
            }
        }

        private bool LoadXmlFile(string filename)
        {
            doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(filename);
                isValidLevelLoaded = true;
                BuildMapBinaryData();
                RemoveAllMapSpritesFromComponents();
                BuildMapSprites();
                AddAllMapSpritesToComponents();
                ExtractEnemiesFromMap();

                return true;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex.Message);
                isValidLevelLoaded = false;
                return false;
            }
            finally
            {
                doc = null;
            }
        }

        private void BuildMapBinaryData()
        {
            mapBinaryData = new int[5][]; //one view level (layers)

            if (!isValidLevelLoaded)
                return;

            XmlNodeList mapNodes = doc.GetElementsByTagName("map");
            if (mapNodes.Count == 0)
                return;

            XmlNodeList layerNodes = doc.GetElementsByTagName("layer");
            if (layerNodes.Count == 0)
                return;

            MapWidth = int.Parse(mapNodes[0].Attributes.GetNamedItem("width").Value);
            MapHeight = int.Parse(mapNodes[0].Attributes.GetNamedItem("height").Value);

            foreach (XmlNode layerNode in layerNodes) // for each layer
            {
                int layer = int.Parse(layerNode.Attributes.GetNamedItem("name").Value);

                foreach (XmlNode childNode in layerNode.ChildNodes)
                {
                    if (childNode.Name == "data")
                    {
                        //tiled csv format
                        string csv = childNode.InnerText;
                        string[] csvValues = csv.Replace("\r\n", "").Split(',');
                        int countCsvValues = csvValues.Count();
                        int[] mapData = new int[countCsvValues];
                        for (int i = 0; i < countCsvValues; i++)
                        {
                            int gid = int.Parse(csvValues[i]);
                            mapData[i] = (gid - 1); // we store as in tiled program coding
                        }
                        mapBinaryData[layer] = mapData;
                    }
                }
            }
        }

        private void BuildMapSprites()
        {
            MapTileItems = new MapTileItem[5 * (MapWidth * MapHeight)];

            if (!isValidLevelLoaded)
                return;

            for (int layer = 0; layer <= 4; layer++)
            {
                DisplayLayer mapTileItemLayer = DisplayLayer.MapLayer0Tiles;
                if (layer == 1)
                {
                    mapTileItemLayer = DisplayLayer.MapLayer1Tiles;
                }
                else if (layer == 2)
                {
                    mapTileItemLayer = DisplayLayer.MapLayer2Tiles;
                }
                else if (layer == 3)
                {
                    mapTileItemLayer = DisplayLayer.MapLayer3Tiles;
                }
                else if (layer == 4)
                {
                    mapTileItemLayer = DisplayLayer.MapLayer4Tiles;
                }
                for (int y = 0; y < MapHeight; y++)
                {
                    int oddRow = y % 2;
                    for (int x = 0; x < MapWidth; x++)
                    {
                        int mapTileNr = ReadMapTileNr(layer, x, y);
                        int itemTileIndex = (layer * (MapWidth * MapHeight)) + (y * MapWidth) + x;
                        if (mapTileNr >= 0)
                        {
                            MapTileItems[itemTileIndex] = new MapTileItem();
                            MapTileItems[itemTileIndex].Type = ReadMapItemTypeFromTileNr(layer, x, y);
                            MapTileItems[itemTileIndex].TileNr = mapTileNr;
                            MapTileItems[itemTileIndex].XCoordinate = x;
                            MapTileItems[itemTileIndex].YCoordinate = y;
                            MapTileItems[itemTileIndex].LayerIndex = layer;
                            MapTileItems[itemTileIndex].Position = new Vector2((x * 16) + (oddRow * 8), y * 4);
                            MapTileItems[itemTileIndex].Height = layer * 7;
                            MapTileItems[itemTileIndex].PixelSize = new int[] { 16, 16 };
                            MapTileItems[itemTileIndex].State = MapItemState.Alive;
                            MapTileItems[itemTileIndex].HitPoints = 1;

                            MapTileItems[itemTileIndex].Sprite = new SpriteGameVisual(MyGame);
                            MapTileItems[itemTileIndex].Sprite.DrawOrder = (int)mapTileItemLayer;
                            MapTileItems[itemTileIndex].Sprite.Enabled = false;
                            MapTileItems[itemTileIndex].Sprite.UpdateOrder = (int)UpdateOrderLayer.MapSprites;
                            MapTileItems[itemTileIndex].Sprite.SourceImage = MyGame.TilesTexture;
                            MapTileItems[itemTileIndex].Sprite.SourceRectangle = new Rectangle((mapTileNr % 64) * 16, (mapTileNr / 64) * 16, 16, 16);
                            MapTileItems[itemTileIndex].Sprite.TargetPosition = new Vector2(0, 0);
                            MapTileItems[itemTileIndex].Sprite.TargetSize = new Vector2(16, 16);
                            MapTileItems[itemTileIndex].Sprite.Visible = true;
                        }
                        else
                        {
                            MapTileItems[itemTileIndex] = null;
                        }
                    }
                }
            }

        }

        private void ExtractEnemiesFromMap()
        {
            if (groundEnemyList.Count > 0)
            {
                foreach (GroundEnemy itemEnemy in groundEnemyList)
                {
                    itemEnemy.Unprepare();
                }
            }
            groundEnemyList = new List<GroundEnemy>();
            for (int i = 0; i < MapTileItems.Length; i++)
            {
                MapTileItem item = MapTileItems[i];
                if (item == null)
                    continue;
                if (item.Type != MapItemType.EnemyGround)
                    continue;
                GroundEnemy enemy = new GroundEnemy();
                GroundEnemyType enemyType = GroundEnemyType.None;
                switch (item.TileNr)
                {
                    case 192:
                        enemyType = GroundEnemyType.Turret1;
                        enemy.LastShotCounter = 0;
                        enemy.MaxShotCounter = 300;
                        enemy.ViewRange = 80;
                        break;
                    case 193:
                        enemyType = GroundEnemyType.Turret2;
                        enemy.LastShotCounter = 0;
                        enemy.MaxShotCounter = 300;
                        enemy.ViewRange = 80;
                        break;
                    case 194:
                        enemyType = GroundEnemyType.Turret3;
                        enemy.LastShotCounter = 0;
                        enemy.MaxShotCounter = 300;
                        enemy.ViewRange = 80;
                        break;
                    case 195:
                        enemyType = GroundEnemyType.Turret4;
                        enemy.LastShotCounter = 0;
                        enemy.MaxShotCounter = 300;
                        enemy.ViewRange = 80;
                        break;
                    case 196:
                        enemyType = GroundEnemyType.Bunker1;
                        enemy.LastShotCounter = 0;
                        enemy.MaxShotCounter = 300;
                        enemy.ViewRange = 112;
                        break;
                    case 197:
                        enemyType = GroundEnemyType.RocketLauncher1;
                        enemy.LastShotCounter = 0;
                        enemy.MaxShotCounter = 360;
                        enemy.ViewRange = 144;
                        break;
                }
                enemy.Type = enemyType;
                enemy.mapTileItemIndex = i;
                enemy.Prepare(this);
                groundEnemyList.Add(enemy);
            }
        }

        private void DestroyGroundEnemy(int tileIndex)
        {
            for (int i = groundEnemyList.Count - 1; i >= 0; i--)
            {
                if (groundEnemyList[i].mapTileItemIndex == tileIndex)
                {
                    groundEnemyList[i].Unprepare();
                    groundEnemyList.RemoveAt(i);
                }
            }
        }

        private void HandleGroundEnemy()
        {
            foreach (GroundEnemy itemEnemy in groundEnemyList)
            {
                itemEnemy.Think();
            }
        }

        private void BuildCraterInMap(int index)
        {
            MapTileItems[index].Type = MapItemType.Floor;
            MapTileItems[index].Sprite.DrawOrder = (int)DisplayLayer.MapLayer0Tiles;
            MapTileItems[index].Sprite.Enabled = false;
            MapTileItems[index].Sprite.UpdateOrder = (int)UpdateOrderLayer.MapSprites;
            MapTileItems[index].Sprite.SourceImage = MyGame.TilesTexture;
            MapTileItems[index].Sprite.SourceRectangle = new Rectangle((craterTileNr % 64) * 16, (craterTileNr / 64) * 16, 16, 16);
            MapTileItems[index].Sprite.TargetPosition = new Vector2(0, 0);
            MapTileItems[index].Sprite.TargetSize = new Vector2(16, 16);
            MapTileItems[index].Sprite.Visible = true;
        }

        public void AddAllMapSpritesToComponents()
        {
            if (MapTileItems == null)
                return;
            foreach (MapTileItem mapItem in MapTileItems)
            {
                if (mapItem != null)
                {
                    if (mapItem.Sprite != null)
                        MyGame.Components.Add(mapItem.Sprite);
                }
            }
        }

        public void RemoveAllMapSpritesFromComponents()
        {
            if (MapTileItems == null)
                return;
            foreach (MapTileItem mapItem in MapTileItems)
            {
                if (mapItem != null)
                {
                    if (mapItem.Sprite != null)
                        MyGame.Components.Remove(mapItem.Sprite);
                }
            }
        }

        public void ShowAllMapSprites(bool flag)
        {
            if (MapTileItems == null)
                return;
            foreach (MapTileItem mapItem in MapTileItems)
            {
                if (mapItem != null)
                {
                    if (mapItem.Sprite != null)
                        if (mapItem.Sprite.Visible != flag)
                            mapItem.Sprite.Visible = flag;
                }
            }
        }

        public void UpdateMapBasedOnMapCenterPosition()
        {
            if (MyGame.CurrentGameMode != GameMode.Ingame)
                return;
            if (!isValidLevelLoaded)
                return;

            for (int layer = 0; layer <= 4; layer++)
            {
                for (int y = 0; y < MapHeight; y++)
                {
                    int oddRow = y % 2;
                    for (int x = 0; x < MapWidth; x++)
                    {
                        int itemTileIndex = (layer * (MapWidth * MapHeight)) + (y * MapWidth) + x;
                        if (MapTileItems[itemTileIndex] == null)
                            continue;
                        if (MapTileItems[itemTileIndex].Sprite == null)
                            continue;

                        MapTileItems[itemTileIndex].UpdateBasedOnMapCenterPosition(PlayerMapPosition, MapScreenCenterAnchorPosition);
                    }
                }
            }
        }

        private void SpawnPlayerShot(Vector2 mapPosition, float mapHeight)
        {
            PlayerShot playerShot = new PlayerShot();
            playerShot.PrepareItem(MyGame);
            playerShot.SetPosition(mapPosition);
            playerShot.SetHeight(mapHeight);
            playerShot.IsPlaying = true;
            playerShots.Add(playerShot);
        }

        private void UpdatePlayerShotBasedOnMapCenterPosition()
        {
            if (playerShots.Count <= 0)
                return;
            if (MyGame.CurrentGameMode == GameMode.Ingame)
            {
                for (int i = playerShots.Count - 1; i >= 0; i--) //loop backwards when we removeAt(i) inside the loop
                {
                    PlayerShot playerShot = playerShots[i];
                    if (playerShot.IsPlaying)
                    {
                        //move shot
                        playerShot.SetPosition(playerShot.GetPosition() + (MyManager.UnitMapForward * PlayerShotSpeed));
                        playerShot.UpdateBasedOnMapCenterPosition(PlayerMapPosition, MapScreenCenterAnchorPosition);
                        playerShot.Show(true);

                        //decrease lifetime
                        playerShot.LifetimeFrames--;
                        if (playerShot.LifetimeFrames <= 0)
                        {
                            playerShot.IsPlaying = false;
                            playerShot.UnprepareItem();
                            playerShots.RemoveAt(i);
                            continue;
                        }

                        //find shot collision
                        float minDistance = int.MaxValue;
                        int nearestMapTileIndex = FindNearestMapTileToPositionAndHeight(playerShot.GetPosition(), playerShot.GetHeight(), ref minDistance);
                        if (nearestMapTileIndex == -1)
                            continue;

                        MapTileItem nearestMapTile = MapTileItems[nearestMapTileIndex];

                        float heightDiff = Math.Abs(playerShot.GetHeight() - MapTileItems[nearestMapTileIndex].Height);
                        if (heightDiff <= 7)  //7 is full layer height unit
                        {
                            //player shot hit map tile
                            Vector2 shotHitLocationPosition = nearestMapTile.GetPosition();
                            shotHitLocationPosition.X += 8;
                            shotHitLocationPosition.Y += 12;

                            float shotHitLocationHeight = nearestMapTile.GetHeight();

                            if (nearestMapTile.Type == MapItemType.DestructableTile)
                            {
                                playerShot.LifetimeFrames = 0;
                                SpawnMediumExplosion(shotHitLocationPosition, shotHitLocationHeight);
                                if (nearestMapTile.LayerIndex == 0)
                                    BuildCraterInMap(nearestMapTileIndex);
                                MyManager.RequestedPlayerScore += 10;
                            }
                            else if (nearestMapTile.Type == MapItemType.IndestructableTile)
                            {
                                playerShot.LifetimeFrames = 0;
                                SpawnSmallExplosion(playerShot.GetPosition(), playerShot.GetHeight());
                                if (MyGame.SfxOn)
                                {
                                    MyGame.SmallHitSound.Play();
                                }
                            }
                            else if (nearestMapTile.Type == MapItemType.EnemyStructure)
                            {
                                playerShot.LifetimeFrames = 0;
                                SpawnLargeExplosion(shotHitLocationPosition, shotHitLocationHeight);
                                if (MyGame.SfxOn)
                                {
                                    MyGame.LargeHitSound.Play();
                                }
                                if (nearestMapTile.LayerIndex == 0)
                                    BuildCraterInMap(nearestMapTileIndex);
                                else
                                {
                                    // Above the floor no crater is left: the target is gone.
                                    nearestMapTile.Type = MapItemType.Empty;
                                    MyGame.Components.Remove(nearestMapTile.Sprite);
                                }
                                MyManager.RequestedPlayerScore += 25;
                            }
                            else if (nearestMapTile.Type == MapItemType.EnemyGround)
                            {
                                playerShot.LifetimeFrames = 0;
                                SpawnLargeExplosion(shotHitLocationPosition, shotHitLocationHeight);
                                if (MyGame.SfxOn)
                                {
                                    MyGame.LargeHitSound.Play();
                                }
                                if (nearestMapTile.LayerIndex == 0)
                                    BuildCraterInMap(nearestMapTileIndex);
                                else
                                {
                                    // Above the floor no crater is left: the target is gone.
                                    nearestMapTile.Type = MapItemType.Empty;
                                    MyGame.Components.Remove(nearestMapTile.Sprite);
                                }
                                MyManager.RequestedPlayerScore += 25;
                                DestroyGroundEnemy(nearestMapTileIndex);
                            }
                        }
                    }
                    else
                    {
                        playerShot.Show(false);
                    }
                }
            }
            else
            {
                foreach (PlayerShot playerShot in playerShots)
                {
                    if (playerShot.IsPlaying)
                    {
                        playerShot.Show(false);
                    }
                }
            }
        }

        private void SpawnLargeExplosion(Vector2 mapPosition, float mapHeight)
        {
            LargeExplosion expl = new LargeExplosion();
            expl.PrepareItem(MyGame);
            expl.SetPosition(mapPosition);
            expl.SetHeight(mapHeight);
            expl.IsPlaying = true;
            largeExplosions.Add(expl);
        }

        private void UpdateLargeExplosionBasedOnMapCenterPosition()
        {
            if (largeExplosions.Count <= 0)
                return;
            if (MyGame.CurrentGameMode == GameMode.Ingame)
            {
                for (int i = largeExplosions.Count - 1; i >= 0; i--) //loop backwards when we removeAt(i) inside the loop
                {
                    LargeExplosion largeExplosion = largeExplosions[i];
                    if (largeExplosion.IsPlaying)
                    {
                        largeExplosion.UpdateBasedOnMapCenterPosition(PlayerMapPosition, MapScreenCenterAnchorPosition);
                        largeExplosion.Show(true);
                    }
                    else
                    {
                        largeExplosion.Show(false);
                        largeExplosion.UnprepareItem();
                        largeExplosions.RemoveAt(i);
                    }
                }
            }
            else
            {
                foreach (LargeExplosion largeExplosion in largeExplosions)
                {
                    if (largeExplosion.IsPlaying)
                    {
                        largeExplosion.Show(false);
                    }
                }
            }
        }

        private void SpawnMediumExplosion(Vector2 mapPosition, float mapHeight)
        {
            MediumExplosion expl = new MediumExplosion();
            expl.PrepareItem(MyGame);
            expl.SetPosition(mapPosition);
            expl.SetHeight(mapHeight);
            expl.IsPlaying = true;
            mediumExplosions.Add(expl);
        }

        private void UpdateMediumExplosionBasedOnMapCenterPosition()
        {
            if (mediumExplosions.Count <= 0)
                return;
            if (MyGame.CurrentGameMode == GameMode.Ingame)
            {
                for (int i = mediumExplosions.Count - 1; i >= 0; i--) //loop backwards when we removeAt(i) inside the loop
                {
                    MediumExplosion mediumExplosion = mediumExplosions[i];
                    if (mediumExplosion.IsPlaying)
                    {
                        mediumExplosion.UpdateBasedOnMapCenterPosition(PlayerMapPosition, MapScreenCenterAnchorPosition);
                        mediumExplosion.Show(true);
                    }
                    else
                    {
                        mediumExplosion.Show(false);
                        mediumExplosion.UnprepareItem();
                        mediumExplosions.RemoveAt(i);
                    }
                }
            }
            else
            {
                foreach (MediumExplosion mediumExplosion in mediumExplosions)
                {
                    if (mediumExplosion.IsPlaying)
                    {
                        mediumExplosion.Show(false);
                    }
                }
            }
        }

        private void SpawnSmallExplosion(Vector2 mapPosition, float mapHeight)
        {
            SmallExplosion expl = new SmallExplosion();
            expl.PrepareItem(MyGame);
            expl.SetPosition(mapPosition);
            expl.SetHeight(mapHeight);
            expl.IsPlaying = true;
            smallExplosions.Add(expl);
        }

        private void UpdateSmallExplosionBasedOnMapCenterPosition()
        {
            if (smallExplosions.Count <= 0)
                return;
            if (MyGame.CurrentGameMode == GameMode.Ingame)
            {
                for (int i = smallExplosions.Count - 1; i >= 0; i--) //loop backwards when we removeAt(i) inside the loop
                {
                    SmallExplosion smallExplosion = smallExplosions[i];
                    if (smallExplosion.IsPlaying)
                    {
                        smallExplosion.UpdateBasedOnMapCenterPosition(PlayerMapPosition, MapScreenCenterAnchorPosition);
                        smallExplosion.Show(true);
                    }
                    else
                    {
                        smallExplosion.Show(false);
                        smallExplosion.UnprepareItem();
                        smallExplosions.RemoveAt(i);
                    }
                }
            }
            else
            {
                foreach (SmallExplosion smallExplosion in smallExplosions)
                {
                    if (smallExplosion.IsPlaying)
                    {
                        smallExplosion.Show(false);
                    }
                }
            }
        }
    }
}
