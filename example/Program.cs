// The start: does the engine's part for the lobby scene, or the network test scene with the argument "nettest".
// Runs the frames, prints the screen whenever it changes, and takes typed commands.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

static class Program
{
    static void Main(string[] args)
    {
        Scene scene = args.Length > 0 && args[0] == "nettest" ? Scene.NetTest() : Scene.Lobby();
        var typed = new ConcurrentQueue<string>();
        // ReadLine blocks, so input is read on its own thread while the frames keep running. As a
        // background thread it does not keep the process alive after Main returns.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                typed.Enqueue(line);
            // When input ends, as with a closed pipe, the program quits the same way.
            typed.Enqueue("quit");
        }) { IsBackground = true }.Start();

        string shown = "";
        while (true)
        {
            string command;
            while (typed.TryDequeue(out command))
            {
                if (command.Trim() == "quit")
                {
                    Engine.Quit();
                    return;
                }
                // A failing command, such as "join x", prints its message and the loop goes on.
                try
                {
                    scene.Do(command);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            Engine.Step();
            string screen = Engine.Screen();
            // The screen is printed only when it differs from the last print, so an idle scene
            // prints nothing.
            if (screen != shown)
                Console.Write("-----\n" + (shown = screen) + "-----\n");
            Thread.Sleep(20);
        }
    }
}
