using System;

namespace MiraTro
{
    public static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Disposing the game after Run returns releases its graphics resources.
            using (MyGame game = new MyGame())
            {
                game.Run();
            }
        }
    }
}
