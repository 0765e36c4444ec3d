using System;
using UnityStandIn;

// the start: the four scenes of the build, then the console player from the main menu
public static class Program
{
    public static void Main()
    {
        SceneBuilder.RegisterScenes();
        ConsolePlayer player = new ConsolePlayer("MainMenu");
        player.Run(Console.In, Console.IsInputRedirected);
    }
}
