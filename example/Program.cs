// The start: plays Unity's part for the game's scripts — builds the scene, runs frames, reads taps from standard input.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        // The first argument, when given, replaces the web API host. Otherwise calls go to a local
        // server.
        JavaManager.ApiHost = args.Length > 0 ? args[0] : "http://127.0.0.1:8080";
        PlayerPrefs.FilePath = "example.prefs";
        // Only the message text reaches the console; the stack trace and log type are dropped.
        Application.logMessageReceived += (message, stackTrace, type) => Console.WriteLine(message);

        var scene = GameScene.Start();

        var lines = new BlockingCollection<string>();
        // Console.ReadLine blocks, so it runs on a background thread that feeds the queue. The
        // frame loop never waits for input, and the thread does not keep the process alive after
        // "quit".
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        var last = 0.0;
        while (true)
        {
            // Queued lines run on the main thread before the frame, so commands touch scene
            // objects on the same thread as RunFrame.
            while (lines.TryTake(out var line))
            {
                if (line.Trim() == "quit") return;
                try
                {
                    Console.Write(Commands.Run(scene, line));
                }
                catch (Exception e)
                {
                    Console.WriteLine("输入有误: " + e.Message);
                }
            }
            var now = clock.Elapsed.TotalSeconds;
            // The frame receives the seconds since the previous frame. For example, frames 0.02 s
            // apart pass 0.02.
            Host.RunFrame((float)(now - last));
            last = now;
            // The sleep is whole milliseconds by integer division, e.g. 1000 / 60 gives 16.
            Thread.Sleep(1000 / Application.targetFrameRate);
        }
    }
}
