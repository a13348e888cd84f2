// Test host: the start's own scene over the server stand-ins (in-process, free loopback ports), on a simulated clock.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected const float Step = 0.04f;

    protected readonly GameServer Server;
    protected readonly WebApi Web;
    /// <summary>The data both stand-ins answer from; a test may change it before the request.</summary>
    protected readonly JObject Data;
    protected readonly GameScene Scene;
    protected readonly List<string> Log = new List<string>();

    /// <summary>
    /// replies: the test's own game server answers, as in data.json's "replies"; the account is alice/secret
    /// (mobile 13800000000, code 123456) and announcement 1 exists.
    /// </summary>
    protected GameTest(string replies = "{}")
    {
        Host.Reset();
        PlayerPrefs.FilePath = null;
        PlayerPrefs.DeleteAll();
        Application.logMessageReceived += OnLog;
        var data = JObject.Parse(@"{
            'accounts': [ { 'id': 1001, 'username': 'alice', 'password': 'secret', 'mobile': '13800000000', 'code': '123456',
                            'token': 'token-alice', 'china_ok': 1, 'avatarUrl': '', 'game_manager': false, 'game_tester': false } ],
            'announcements': { '1': { 'title': '开服公告', 'content': '欢迎' } } }");
        data["replies"] = JObject.Parse(replies);
        Data = data;
        Server = new GameServer(data, 0);
        Server.Start();
        Web = new WebApi(data, 0, "127.0.0.1", Server.Port);
        Web.Start();
        JavaManager.ApiHost = "http://127.0.0.1:" + Web.Port;
        Scene = GameScene.Start();
    }

    public void Dispose()
    {
        Host.Reset();
        Application.logMessageReceived -= OnLog;
        Web.Dispose();
        Server.Dispose();
    }

    private void OnLog(string message, string stackTrace, LogType type)
    {
        lock (Log) Log.Add(type == LogType.Exception ? "EXCEPTION " + message : message);
    }

    protected T Get<T>() where T : MonoBehaviour => Scene.Get<T>();

    protected string Run(string line) => Commands.Run(Scene, line);

    protected void Frames(int count = 1)
    {
        for (var i = 0; i < count; i++) Host.RunFrame(Step);
    }

    /// <summary>
    /// Runs frames (letting the network work between them) until the condition holds; fails after 5 s of real time.
    /// </summary>
    protected void WaitFor(Func<bool> condition, string what = "condition")
    {
        var deadline = DateTime.UtcNow.AddSeconds(5);
        while (!condition())
        {
            if (DateTime.UtcNow > deadline) Assert.Fail("timed out waiting for " + what + "\n" + string.Join("\n", Log));
            Thread.Sleep(2);
            Host.RunFrame(Step);
        }
    }

    /// <summary>
    /// Runs frames for the given simulated seconds, with the network working between them.
    /// </summary>
    protected void Seconds(float seconds)
    {
        for (var t = 0f; t < seconds; t += Step)
        {
            Thread.Sleep(1);
            Host.RunFrame(Step);
        }
    }

    /// <summary>
    /// Connects to the game server stand-in as the login screen does; Auth goes out on connect.
    /// </summary>
    protected void Connect()
    {
        NetworkFactory.Instance.Connect("127.0.0.1:" + Server.Port);
        WaitFor(() => Received("Auth").Any(), "Auth");
    }

    /// <summary>
    /// The arguments of every operation of that name the server received, in order.
    /// </summary>
    protected List<object[]> Received(string name) => Server.Received.Where(o => o.Name == name).Select(o => o.Args).ToList();

    protected object[] WaitReceived(string name)
    {
        WaitFor(() => Received(name).Any(), name);
        return Received(name).Last();
    }

    protected bool Logged(string text)
    {
        lock (Log) return Log.Any(line => line.Contains(text));
    }
}
