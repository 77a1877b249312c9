using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using MiraTro;
using Xunit;

// One game window at a time: the tests share MonoGame's static keyboard and sound state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MiraTro.Tests
{
    /// <summary>
    /// Runs the real MyGame a frame at a time in a folder of its own, with keys pressed through the
    /// list that MonoGame's Keyboard reads, as SDL's key events fill it.
    /// </summary>
    internal sealed class GameDriver : IDisposable
    {
        private const BindingFlags AnyField = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public readonly MyGame Game;
        public bool Exited;
        private readonly List<Keys> keys;

        public GameDriver(string hiscoreText = null)
        {
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory("mira").FullName);
            if (hiscoreText != null)
            {
                File.WriteAllText("hiscore.txt", hiscoreText);
            }

            // Disposing a game shuts OpenAL down, and only a process's first game starts it again.
            typeof(SoundEffect).Assembly.GetType("Microsoft.Xna.Framework.Audio.OpenALSoundController")
                .GetMethod("EnsureInitialized", AnyField).Invoke(null, null);
            Game = new MyGame();
            Game.IsFixedTimeStep = false;
            Game.Exiting += (sender, args) => Exited = true;
            keys = PressedKeys();
            keys.Clear();
            Game.RunOneFrame();
        }

        private static List<Keys> PressedKeys()
        {
            return (List<Keys>)typeof(Keyboard).GetField("_keys", AnyField).GetValue(null);
        }

        public static T Get<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, AnyField).GetValue(owner);
        }

        public GameComponent Ui
        {
            get { return Game.Components.OfType<GameComponent>().Single(c => c.GetType().Name == "UiManagerGameComponent"); }
        }

        public MapManagerGameComponent Map
        {
            get { return Game.Components.OfType<MapManagerGameComponent>().Single(); }
        }

        public LevelManager Level
        {
            get { return Get<LevelManager>(Map, "levelManager"); }
        }

        /// <summary>
        /// Starts a new game from the title screen, with Start hovered, and waits out get-ready.
        /// </summary>
        public void StartGame()
        {
            Tap(Keys.K);
            Frames(300);
        }

        /// <summary>
        /// Restarts play on another level, as the game does after a level is cleared.
        /// </summary>
        public void JumpToLevel(int level)
        {
            Map.CurrentPlayerLevel = level;
            Map.InitiateRestartLevel = true;
            Frames(301);
        }

        /// <summary>
        /// Climbs or sinks to the height and holds it, firing if asked, until the frames run out or
        /// the condition holds; it tells which.
        /// </summary>
        public bool Fly(int frames, float height, bool fire, Func<bool> until)
        {
            for (int i = 0; i < frames; i++)
            {
                if (until())
                {
                    return true;
                }

                List<Keys> pressed = new List<Keys>();
                if (fire)
                {
                    pressed.Add(Keys.K);
                }
                if (Level.PlayerMapHeight < height - 0.5f)
                {
                    pressed.Add(Keys.W);
                }
                else if (Level.PlayerMapHeight > height + 0.5f)
                {
                    pressed.Add(Keys.S);
                }
                Press(pressed.ToArray());
            }
            return until();
        }

        public bool Visible(object owner, string spriteName)
        {
            return Get<SpriteGameVisual>(owner, spriteName).Visible;
        }

        /// <summary>
        /// Runs frames without drawing them. Sounds still playing are stopped first, so that
        /// Played tells what the last frame started.
        /// </summary>
        public void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                foreach (SoundEffectInstance sound in PlayingSounds())
                {
                    sound.Stop();
                }
                Game.SuppressDraw();
                Game.RunOneFrame();
            }
        }

        /// <summary>
        /// Runs one frame with just these keys down; with none, every key is up.
        /// </summary>
        public void Press(params Keys[] pressed)
        {
            keys.Clear();
            keys.AddRange(pressed);
            Frames(1);
        }

        /// <summary>
        /// Keeps the key down for the given frames.
        /// </summary>
        public void Hold(int frames, Keys key)
        {
            for (int i = 0; i < frames; i++)
            {
                Press(key);
            }
        }

        /// <summary>
        /// Presses each key for one frame and lets it go for the next, as a player taps it.
        /// </summary>
        public void Tap(params Keys[] pressed)
        {
            foreach (Keys key in pressed)
            {
                Press(key);
                Press();
            }
        }

        public bool Played(SoundEffect effect)
        {
            return PlayingSounds().Any(s => s.State == SoundState.Playing && Get<SoundEffect>(s, "_effect") == effect);
        }

        public bool AnyPlayed()
        {
            return PlayingSounds().Any(s => s.State == SoundState.Playing);
        }

        private static List<SoundEffectInstance> PlayingSounds()
        {
            Type pool = typeof(SoundEffect).Assembly.GetType("Microsoft.Xna.Framework.Audio.SoundEffectInstancePool");
            return ((List<SoundEffectInstance>)pool.GetField("_playingInstances", AnyField).GetValue(null)).ToList();
        }

        public void Dispose()
        {
            keys.Clear();
            Game.Dispose();
        }
    }
}
