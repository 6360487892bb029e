// The start (Unity's part): loads the scene, runs frames in real time (about 30 a second) until Application.Quit,
// and hands the commands read from standard input (see Commands) to the app between frames.
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        var input = new BlockingCollection<string>();
        new Thread(() =>
        {
            string l;
            while ((l = System.Console.ReadLine()) != null) input.Add(l);
            input.CompleteAdding();
        }) { IsBackground = true }.Start();
        Scene.Build();
        Run(input, System.Console.Out, true);
    }

    /// <summary>The frame loop of the program, and of the tests (realTime false: frames of 1/30 s without sleeping).
    /// Before each frame it runs the next command, unless a "wait" lasts; it ends with Application.Quit (the quit's frame
    /// sends OnApplicationQuit), which the input's end also calls.</summary>
    public static void Run(BlockingCollection<string> input, TextWriter output, bool realTime)
    {
        const double frame = 1.0 / 30;
        var clock = Stopwatch.StartNew();
        double now = 0, last = 0, waitUntil = 0;
        while (true)
        {
            if (realTime) now = clock.Elapsed.TotalSeconds;
            if (now >= waitUntil)
            {
                if (input.TryTake(out string line))
                {
                    string printed = Commands.Run(line);
                    if (printed.Length > 0) output.WriteLine(printed);
                    if (Commands.Wait > 0) { waitUntil = now + Commands.Wait; Commands.Wait = 0; }
                }
                else if (input.IsCompleted) Application.Quit();
            }
            EngineHost.Step((float)(now - last));
            last = now;
            if (EngineHost.QuitRequested) return;
            if (!realTime) now += frame;
            else
            {
                double rest = frame - (clock.Elapsed.TotalSeconds - now);
                if (rest > 0) Thread.Sleep((int)(rest * 1000));
            }
        }
    }
}
