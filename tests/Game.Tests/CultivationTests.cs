// Tests of 修行视图, 种族视图 + 种族详情视图 and 神魂视图 + 神魂详情视图.
// ParameterKey keys: 30 List, 31 Id, 32 Type, 33 Name, 34 Level, 35 Owned, 36 Needed, 37 Quality, 38 IsUsed,
// 39 attributes (40 name, 41 value), 42 price.
using System.Linq;
using MongoDB.Bson;
using Xunit;

public class CultivationTests : ScreenTest
{
    /// <summary>
    /// One row: key 4 gives level 3, key 19 gives cost 80, and key 7 gives quality 绿, which shows
    /// as GameManager's 绿色颜色.
    /// </summary>
    public CultivationTests() : base(@"{
        '洪荒_修行列表': [ { 'sub': '洪荒_修行列表', 'params': { '1': [
            { '0': { '$oid': '65f000000000000000000602' }, '3': '法防', '10': '提升血量', '4': 3, '19': 80, '7': { '$byte': 'QualityTypeCode.绿' } } ] } } ] }", "修行视图")
    {
    }

    [Fact]
    public void CultivationList_ShowsRowsAndRowUpgrades()
    {
        WaitFor(() => Get<修行视图>().ItemList.Count == 1, "rows");
        var row = Get<修行视图>().ItemList[0];
        Assert.Equal(("血量", "提升血量", 3, 80, GameManager.Instance.绿色颜色), (row.名字, row.描述, row.等级, row.消耗, row.颜色));
        // Tapping the row's button sends its ObjectId with 洪荒_升级修行.
        Run("修行视图 ItemList 0 按钮");
        Assert.Equal(new ObjectId("65f000000000000000000602"), WaitReceived("洪荒_升级修行").Single());
    }
}

public class RaceTests : ScreenTest
{
    private static readonly ObjectId Human = new ObjectId("65f000000000000000000701");

    /// <summary>
    /// Two races are split by key 38: 人族 (true) goes to the activated list and 巫族 (false) to the
    /// other. The second reply is the detail popup for 人族, with price 300 and one attribute.
    /// </summary>
    public RaceTests() : base(@"{
        '洪荒_种族': [ { 'sub': '洪荒_种族列表', 'params': { '30': [
            { '31': { '$oid': '65f000000000000000000701' }, '33': '人族', '32': '血统', '34': 3, '38': true, '37': { '$byte': 'QualityTypeCode.蓝' } },
            { '33': '巫族', '38': false } ] } } ],
        '洪荒_种族装备': [ { 'sub': '洪荒_种族详情', 'params': { '31': { '$oid': '65f000000000000000000701' }, '33': '人族', '32': '血统', '34': 3, '38': true,
            '37': { '$byte': 'QualityTypeCode.蓝' }, '42': 300, '39': [ { '40': '悟性', '41': '+10' } ] } } ] }", "种族视图")
    {
        // Waits for the unactivated list as the sign that the race list reply has been handled.
        WaitFor(() => Get<种族视图>().未激活列表.Count == 1, "races");
    }

    [Fact]
    public void RaceList_SplitsUsedAndRowEquips()
    {
        var view = Get<种族视图>();
        var row = view.已激活列表.Single();
        Assert.Equal(("人族", "血统", 3, GameManager.Instance.蓝色颜色), (row.名字, row.分类, row.等级, row.颜色));
        // 已激活数量 counts activated races, one here.
        Assert.Equal(("巫族", 1), (view.未激活列表.Single().名字, view.已激活数量));
        Run("种族视图 已激活列表 0 按钮");
        Assert.Equal(Human, WaitReceived("洪荒_种族装备").Single());
    }

    [Fact]
    public void RaceDetail_ShowsPopup()
    {
        // Opens the popup through the activated row's button, expecting 种族详情视图 to show.
        Open("种族视图 已激活列表 0 按钮", "种族详情视图");
        var d = Get<种族详情视图>();
        Assert.Equal(("人族", "血统", 3, 300, true, GameManager.Instance.蓝色颜色), (d.名字, d.分类, d.等级, d.消耗, d.是否已装备, d.颜色));
        // The attribute's name and value are joined: 悟性 followed by +10.
        Assert.Equal("悟性+10", Stats(d.属性列表));
    }

    [Fact]
    public void RaceActions_SendIdAndHideWhereDue()
    {
        // Each tuple gives a button, the operation expected to carry the race id (null for none)
        // and whether the popup closes. Upgrade and reset keep it open; close, equip and unequip
        // shut it. Reset goes out under the raw code 9080.
        Buttons("种族视图 已激活列表 0 按钮", "种族详情视图", Human, ("升级按钮", "洪荒_种族升级", false), ("重置按钮", "9080", false),
            ("关闭按钮", null, true), ("装备按钮", "洪荒_种族装备", true), ("卸下按钮", "洪荒_种族卸下", true));
    }
}

public class SoulTests : ScreenTest
{
    private static readonly ObjectId Dragon = new ObjectId("65f000000000000000000801");

    /// <summary>
    /// The list row uses keys 5 and 6 for owned and needed counts, and the detail uses keys 35 and
    /// 36. Both show 8 of 10.
    /// </summary>
    public SoulTests() : base(@"{
        '获取神魂背包': [ { 'sub': '发送玩家神魂列表', 'params': { '1': [
            { '0': { '$oid': '65f000000000000000000801' }, '2': '神魂', '3': '青龙之魂', '4': 2, '5': 8, '6': 10, '7': { '$byte': 'QualityTypeCode.红' } } ] } } ],
        '神魂合成': [ { 'sub': '洪荒_神魂详情', 'params': { '31': { '$oid': '65f000000000000000000801' }, '33': '青龙之魂', '32': '神魂', '34': 2, '35': 8, '36': 10,
            '37': { '$byte': 'QualityTypeCode.红' }, '39': [ { '40': '攻击', '41': '+50' } ] } } ] }", "神魂视图")
    {
        WaitFor(() => Get<神魂视图>().ItemList.Count == 1, "souls");
    }

    [Fact]
    public void SoulList_ShowsRowsAndRowAsksDetail()
    {
        var row = Get<神魂视图>().ItemList[0];
        Assert.Equal(("青龙之魂", "神魂", 2, 8, 10, GameManager.Instance.红色颜色), (row.名字, row.分类, row.等级, row.拥有数量, row.升级需要数量, row.颜色));
        Run("神魂视图 ItemList 0 按钮");
        Assert.Equal(Dragon, WaitReceived("神魂合成").Single());
    }

    [Fact]
    public void SoulDetail_ShowsPopupUpgradesAndCloses()
    {
        Open("神魂视图 ItemList 0 按钮", "神魂详情视图");
        var d = Get<神魂详情视图>();
        Assert.Equal(("青龙之魂", "神魂", 2, 8, 10, GameManager.Instance.红色颜色), (d.名字, d.分类, d.等级, d.拥有数量, d.升级需要数量, d.颜色));
        Assert.Equal("攻击+50", Stats(d.属性列表));
        // Upgrade keeps the popup open, and close hides it without sending a request.
        Buttons("神魂视图 ItemList 0 按钮", "神魂详情视图", Dragon, ("升级按钮", "洪荒_神魂升级", false), ("关闭按钮", null, true));
    }
}
