/*
 * Launches the built MiraTro.dll with dotnet as its own process, then uses xdotool to find its
 * window, read the window's size and send it keys. Run collects a command's output, StartGame
 * passes the arguments and working folder, and Window waits for the window before measuring it.
 * Every test kills the process it started or waits for it to exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace MiraTro.Tests
{
    /// <summary>
    /// Starts the built program as a player does, since it reads its own command line, and
    /// measures and drives its window with xdotool.
    /// </summary>
    public class ProgramTests
    {
        private static string Run(string file, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(file, arguments);
            start.RedirectStandardOutput = true;
            using (Process process = Process.Start(start))
            {
                // All output is read before waiting for exit, so a child that fills the pipe
                // cannot block.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }

        private static Process StartGame(string arguments, string folder)
        {
            // The dll path is quoted so that a folder with spaces stays one argument. The working
            // folder is where the game finds hiscore.txt, as the Escape test relies on.
            ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "MiraTro.dll") + "\" " + arguments);
            start.WorkingDirectory = folder;
            return Process.Start(start);
        }

        /// <summary>
        /// Waits for the game's window to show, then gives its width and height.
        /// </summary>
        private static (string window, string size) Window(Process game)
        {
            string window = "";
            // Polls every 200 ms, up to 100 times (about 20 seconds), for a visible window of the
            // process and takes the first id found. A short pause then lets the window settle
            // before it is measured.
            for (int tries = 0; tries < 100 && window == ""; tries++)
            {
                Thread.Sleep(200);
                window = Run("xdotool", "search --onlyvisible --pid " + game.Id).Split('\n')[0];
            }
            Thread.Sleep(500);
            string[] shell = Run("xdotool", "getwindowgeometry --shell " + window).Split('\n');
            // getwindowgeometry --shell prints WINDOW, X, Y, WIDTH and HEIGHT as NAME=value lines,
            // so entries 3 and 4 hold the width and height.
            return (window, shell[3].Split('=')[1] + "x" + shell[4].Split('=')[1]);
        }

        /// <summary>
        /// Without options the window is 960x864. w and h set the size when f=no, and a zero width
        /// with a non-numeric height falls back to 960x864.
        /// </summary>
        [Theory]
        [InlineData("", "960x864")]
        [InlineData("w=320 h=288 f=no", "320x288")]
        [InlineData("w=0 h=abc", "960x864")]
        public void WindowOptionsSetTheWindowSize(string arguments, string size)
        {
            using (Process game = StartGame(arguments, Path.GetTempPath()))
            {
                try
                {
                    Assert.Equal(size, Window(game).size);
                }
                finally
                {
                    game.Kill();
                }
            }
        }

        [Fact]
        public void FullScreenOptionLeavesTheWindowedSize()
        {
            // f=YES in capitals still turns full screen on, so the window no longer has the
            // 320x288 size asked for.
            using (Process game = StartGame("w=320 h=288 f=YES", Path.GetTempPath()))
            {
                try
                {
                    Assert.NotEqual("320x288", Window(game).size);
                }
                finally
                {
                    game.Kill();
                }
            }
        }

        [Fact]
        public void EscapeOnTheTitleClosesTheGameAndWritesTheHiscore()
        {
            string folder = Directory.CreateTempSubdirectory("mira").FullName;
            File.WriteAllText(Path.Combine(folder, "hiscore.txt"), "77");
            using (Process game = StartGame("", folder))
            {
                string window = Window(game).window;
                // The file is deleted once the game has started and read 77, so finding 77 again
                // proves that Escape on the title writes the hiscore as it closes the game. Escape
                // is held for 0.3 s and then let go.
                File.Delete(Path.Combine(folder, "hiscore.txt"));
                Run("xdotool", "windowfocus --sync " + window + " keydown Escape sleep 0.3 keyup Escape");

                Assert.True(game.WaitForExit(20000));
                Assert.Equal("77", File.ReadAllText(Path.Combine(folder, "hiscore.txt")));
            }
        }
    }
}
