// The start: does the host's part of Unity. Builds the main scene, runs the frame loop in real time
// (about 30 frames a second) and reads typed commands from standard input, one a line, run on the
// main thread inside a frame, where Unity's event system delivers touches: type <name> <text>,
// click <name>, drag <name> <name>, key <KeyCode>, wait <seconds>, show, quit. End of input quits
// once the commands are done. --android runs as on an Android phone (the back key opens the exit
// panel).
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        if (Array.IndexOf(args, "--android") >= 0) Application.platform = RuntimePlatform.Android;
        ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
        bool endOfInput = false, quit = false, reload = false;
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
            endOfInput = true;
        }) { IsBackground = true }.Start();
        SceneManager.loadRequested = name => reload = true;
        Application.quitRequested += () => quit = true;

        Scene scene = Scene.Build();
        Stopwatch clock = Stopwatch.StartNew();
        // Commands are taken after the game's first second, as no player touches the screen sooner:
        // the game's managers are made and started over its first frames.
        double last = 0, waitUntil = 1;
        while (!quit)
        {
            int sleep = (int)((last + 1.0 / 30 - clock.Elapsed.TotalSeconds) * 1000);
            if (sleep > 0) Thread.Sleep(sleep);
            double now = clock.Elapsed.TotalSeconds;
            // The commands are the frame's touches; after one that loads the scene again the rest
            // wait for the new scene.
            Commands.Frame((float)(now - last), () =>
            {
                string command;
                while (!quit && !reload && clock.Elapsed.TotalSeconds >= waitUntil && commands.TryDequeue(out command))
                {
                    string[] words = command.Trim().Split(' ');
                    if (words[0] == "quit") quit = true;
                    else if (words[0] == "wait") waitUntil = clock.Elapsed.TotalSeconds + double.Parse(words[1], CultureInfo.InvariantCulture);
                    else
                    {
                        try { Console.Write(Commands.Run(scene, command)); }
                        catch (Exception e) { Console.WriteLine("! " + e.Message); }
                    }
                }
            });
            last = now;
            if (reload)
            {
                reload = false;
                PlayerLoop.Clear();
                scene = Scene.Build();
            }
            if (quit || (endOfInput && commands.IsEmpty && clock.Elapsed.TotalSeconds >= waitUntil)) break;
        }
        PlayerLoop.Quit();
        PlayerLoop.Clear();
        Environment.Exit(0);
    }
}
