// Tests of BattleManager: fight events from the game server stand-in turned into the battle screen's rows and log.
using System.Linq;
using Hope.Common.Model;
using Xunit;

public class BattleTests : GameTest
{
    /// <summary>
    /// Fight and Unit are JSON prefixes left open on purpose: the script closes each with a code
    /// name and the rest of its object, so Fight + "BattleBegin' }, ..." becomes a FightEvent whose
    /// SubOperationCode byte is FightEventCode.BattleBegin.
    /// </summary>
    private const string Fight = "{ 'event': 'FightEvent', 'params': { 'SubOperationCode': { '$byte': 'FightEventCode.";
    private const string Unit = "{ 'BattleParameterCode.BehaviorType': { '$byte': 'BattleClientBehaviorTypeCode.";

    // Start: BattleBegin; 签到: BattleInventory; 广告: rounds, a video and the end; 停止: a video without its list, 开始 again.
    public BattleTests() : base(@"{
        'HonghuangAreaBattleStart': [ " + Fight + @"BattleBegin' }, 'UnitSnapshotArray': [
            { 'BattleParameterCode.UnitId': { '$unit': [1, 1] }, 'BattleParameterCode.UnitName': '张三', 'BattleParameterCode.UnitLevel': 12, 'BattleParameterCode.Hp': 200, 'BattleParameterCode.HpMax': 200 },
            { 'BattleParameterCode.UnitId': { '$unit': [2, 1] }, 'BattleParameterCode.UnitName': '山魈', 'BattleParameterCode.UnitLevel': 10, 'BattleParameterCode.Hp': 50, 'BattleParameterCode.HpMax': 100 } ] } } ],
        'HonghuangAreaBattleSign': [ " + Fight + @"BattleInventory' }, '1': [
            { 'BattleParameterCode.UnitId': { '$unit': [1, 1] }, 'BattleParameterCode.UnitName': '张三', 'BattleParameterCode.UnitLevel': 13, 'BattleParameterCode.Hp': 150, 'BattleParameterCode.HpMax': 200,
              'BattleParameterCode.Buffs': { '$bytes': { '1': 2 } }, 'BattleParameterCode.Star': { '$byte': 3 } } ] } } ],
        'HonghuangAreaBattleAdvertisement': [
            " + Fight + @"BattleRoundSingle' }, 'BattleRound': { '$short': 1 } } },
            " + Fight + @"BattleRoundSingle' }, 'BattleRound': { '$short': 1 } } },
            " + Fight + @"BattleVideo' }, 'BehaviorList': [
                " + Unit + @"AttackMelee' }, 'SourceEnt': { '$unit': [1, 1] }, 'BattleParameterCode.Target': { '$unit': [2, 1] } },
                " + Unit + @"Hurt' }, 'SourceEnt': { '$unit': [2, 1] }, 'BattleParameterCode.Hp': 0 },
                " + Unit + @"RoundEnd' } } ] } },
            " + Fight + @"BattleRoundSingle' }, 'BattleRound': { '$short': 2 } } },
            " + Fight + @"BattleRoundSingle' }, 'BattleRound': { '$short': 1 } } },
            " + Fight + @"BattleEnd' } } } ],
        'HonghuangAreaBattleStop': [ " + Fight + @"BattleVideo' } } } ] }")
    {
    }

    private 战斗视图 Screen => Get<战斗视图>();

    private string[] Lines => Screen.MessageList.Select(m => m.Message).ToArray();

    /// <summary>
    /// Writes a log line before the battle starts, so a test can show that BattleBegin empties the
    /// log. The blue list reaching one row marks that the BattleBegin reply has been handled.
    /// </summary>
    private void Begin()
    {
        Connect();
        Screen.AddMessage("旧消息");
        Run("战斗视图 开始战斗按钮");
        WaitFor(() => Screen.BlueList.Count == 1, "battle begin");
    }

    [Fact]
    public void BattleBegin_ClearsTheScreenLogsStartAndShowsRowsByCamp()
    {
        Begin();
        Assert.Equal(new[] { "战斗开始" }, Lines);
        // Unit id [1, 1] lands in the red list and [2, 1] in the blue one. The blue row's bar is
        // Hp over HpMax: 50 / 100 = 0.5.
        var red = Screen.RedList.Single();
        Assert.Equal(("张三", 12, 200), (red.UnitName, red.Level, red.Hp));
        Assert.Equal(0.5f, Screen.BlueList.Single().HpBar);
    }

    [Fact]
    public void BattleInventory_FillsSnapshotsAndUpdatesTheRows()
    {
        Begin();
        Run("战斗视图 签到按钮");
        // Level 13 and 150 of 200 Hp arrive in the same snapshot, so waiting on the Hp alone is
        // enough before reading the rest.
        WaitFor(() => Screen.RedList.Single().Hp == 150, "inventory");
        var unit = Scene.BattleManager.Snapshots.Single();
        Assert.Equal(new BattleUnitId(BattleCamp.RedParticipant, 1), unit.Id);
        Assert.Equal(2, unit.Buffs[1]);
        Assert.Equal(3, unit.Star);
        var red = Screen.RedList.Single();
        // The bar follows the new Hp: 150 / 200 = 0.75.
        Assert.Equal((13, 0.75f), (red.Level, red.HpBar));
    }

    [Fact]
    public void RoundsAndVideo_WriteTheLogAndReportVideoDone()
    {
        Begin();
        Run("战斗视图 广告按钮");
        WaitFor(() => Lines.Contains("战斗结束"), "battle end");
        // Of the four round events, only the first round 1 and round 2 add a header. The repeated
        // round 1 and the round 1 after round 2 add none. The hurt takes the blue unit from 50 to
        // 0 Hp, hence -50 and the death note.
        Assert.Equal(new[]
        {
            "战斗开始", "  ", "【第1回合】",
            "<color=#FF0000FF>张三</color>使用普通攻击，<color=#3399FFFF>山魈</color>被击中，血量<color=red>-50</color>，<color=#3399FFFF>山魈</color>死亡了",
            "  ", "【第2回合】", "   ", "战斗结束",
        }, Lines);
        Assert.Equal(0, Screen.BlueList.Single().Hp);
        // The video's done report is held back, so nothing is sent at once. It is expected after
        // 1.1 s.
        Assert.Empty(Received("SetBattleVideoDone"));
        Seconds(1.1f);
        WaitReceived("SetBattleVideoDone");
    }

    [Fact]
    public void BattleVideo_WithoutBehaviorList_LogsTheExceptionAndFramesGoOn()
    {
        Connect();
        // This BattleVideo has no BehaviorList, so handling it throws KeyNotFoundException. The
        // test then shows that later events are still handled and that no done report follows the
        // failed video.
        Run("战斗视图 停止战斗按钮");
        WaitFor(() => Logged("EXCEPTION KeyNotFoundException"), "exception");
        Run("战斗视图 开始战斗按钮");
        WaitFor(() => Lines.Contains("战斗开始"), "next event");
        Seconds(1.1f);
        Assert.Empty(Received("SetBattleVideoDone"));
    }
}
