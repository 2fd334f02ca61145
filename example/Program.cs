// Starts the game on the engine's stand-in and passes on typed presses; see the README.
using System;

public static class Program
{
    public static void Main()
    {
        Host.LoadScene();
        // The logo, the scenario and the ready screen pass on their own timers.
        Host.Wait(8.5f, Show);
        Show(Host.Screen());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try
            {
                Host.Execute(line, Show);
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
            Show(Host.Screen());
        }
    }

    static void Show(string screen_)
    {
        Console.WriteLine("----");
        Console.Write(screen_);
    }
}
