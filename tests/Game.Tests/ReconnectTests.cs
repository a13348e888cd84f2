// Tests of the reconnect overlay 网络重连视图 over a game in progress.
using System.Linq;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using UnityEngine;
using Xunit;

public class ReconnectTests : GameTest
{
    /// <summary>
    /// Both replies answer with 0, so Enter can reach GameManager.GameStarted.
    /// </summary>
    public ReconnectTests() : base("{ 'Auth': [ { 'response': 0 } ], 'EnterGame': [ { 'response': 0 } ] }")
    {
    }

    private UIView Overlay => Scene.Views["网络重连视图"];

    private void Enter()
    {
        Connect();
        WaitFor(() => GameManager.GameStarted, "enter");
    }

    [Fact]
    public void ConnectionLost_ShowsOverlayReconnectsAndHides()
    {
        Enter();
        // After a client-side disconnect, the overlay appears, a second Auth proves a reconnect,
        // and the overlay then hides.
        NetworkFactory.Instance.Disconnect();
        WaitFor(() => Overlay.isVisible, "overlay");
        WaitFor(() => Received("Auth").Count == 2, "second auth");
        WaitFor(() => !Overlay.isVisible, "overlay hidden");
    }

    [Fact]
    public void ServerGone_OverlayStaysAndKeepsTrying()
    {
        Enter();
        // With the server gone, the overlay stays up through 5 s, and the log shows at least two
        // reconnect attempts.
        Server.Dispose();
        WaitFor(() => Overlay.isVisible, "overlay");
        Seconds(5);
        Assert.True(Overlay.isVisible);
        lock (Log) Assert.True(Log.Count(line => line.StartsWith("尝试重连")) >= 2);
    }

    [Fact]
    public void QuitSignal_StopsGameDisconnectsAndHides()
    {
        Enter();
        Overlay.InstantShow();
        // Quitting hides the overlay and stops the game right away. The 3 s that follow must bring
        // no second Auth, so quitting starts no reconnect.
        Run("tap 退出游戏按钮");
        Assert.False(GameManager.GameStarted || Overlay.isVisible);
        WaitFor(() => NetworkFactory.StatusCode != StatusCode.Connect, "disconnect");
        Seconds(3);
        Assert.Single(Received("Auth"));
        Assert.False(Overlay.isVisible);
    }

    [Fact]
    public void EnteringGame_HidesOverlay()
    {
        Overlay.InstantShow();
        Time.timeScale = 0; // the 1-s poll stands still, so only entering the game can hide the overlay
        // Enter still runs frames through its waits, even with the clock stopped.
        Enter();
        Assert.False(Overlay.isVisible);
    }
}
