// Tests of 技能, 法宝 and 阵法 with their detail popups, and the shared steps of the list+detail screens.
using System.Linq;
using MongoDB.Bson;
using Xunit;

/// <summary>
/// A list screen shown (if named) after connecting, whose rows open a …详情视图 popup.
/// </summary>
public abstract class ScreenTest : GameTest
{
    /// <summary>
    /// The base connects before any screen is shown. Subclasses then wait in their own constructors
    /// for the list reply to land.
    /// </summary>
    protected ScreenTest(string replies, string screen = null) : base(replies)
    {
        Connect();
        if (screen != null) Run("show " + screen);
    }

    /// <summary>
    /// The view is looked up by name in Scene.Views, and its isVisible flag is returned.
    /// </summary>
    protected bool Visible(string view) => Scene.Views[view].isVisible;

    /// <summary>
    /// This taps the row, then waits until the named popup is visible.
    /// </summary>
    protected void Open(string rowTap, string detail)
    {
        Run(rowTap);
        WaitFor(() => Visible(detail), detail);
    }

    /// <summary>
    /// Each (button, op, hides): opens the popup if hidden, taps the button, checks the popup hid or stayed, and that op went
    /// out with the id (op null: nothing to check).
    /// </summary>
    protected void Buttons(string rowTap, string detail, object id, params (string button, string op, bool hides)[] steps)
    {
        // Steps run in order and share popup state. For example, after a closing step hides the
        // popup, the next step reopens it first.
        foreach (var (button, op, hides) in steps)
        {
            if (!Visible(detail)) Open(rowTap, detail);
            // The count is taken before the tap because Received keeps earlier sends. The wait
            // below can then detect only a new send.
            var sent = op == null ? 0 : Received(op).Count;
            Run(detail + " " + button);
            // Visibility is checked straight after the tap, without waiting. A hide must therefore
            // happen within the tap itself.
            Assert.Equal(!hides, Visible(detail));
            if (op == null) continue;
            WaitFor(() => Received(op).Count > sent, op);
            // The latest send must carry exactly one argument, equal to the id. Zero or several
            // arguments fail Single.
            Assert.Equal(id, Received(op).Last().Single());
        }
    }

    /// <summary>
    /// Each row becomes Name plus GainValue, and rows are joined with ";". One row gives no
    /// separator, and no rows give an empty string.
    /// </summary>
    protected static string Stats(System.Collections.Generic.IEnumerable<人物界面视图.GainItemViewModel> rows)
        => string.Join(";", rows.Select(a => a.Name + a.GainValue));
}

public class SkillTests : ScreenTest
{
    /// <summary>
    /// This matches the ID in both replies and serves as the expected argument of every send.
    /// </summary>
    private static readonly ObjectId Thunder = new ObjectId("65f000000000000000000301");

    /// <summary>
    /// The list has two entries: an equipped one with every field set, and one with only a name and
    /// Equip false. 技能视图 is shown right after connecting.
    /// </summary>
    public SkillTests() : base(@"{
        'HonghuangList': [ { 'sub': 'HonghuangList', 'params': { 'ArrayList': [
            { 'NodeDataCode.Id': { '$oid': '65f000000000000000000301' }, 'NodeDataCode.Name': '天雷诀', 'NodeDataCode.Category': '攻击', 'NodeDataCode.Times': 3,
              'NodeDataCode.Level': 5, 'NodeDataCode.Equip': true, 'NodeDataCode.QualityTypeCode': { '$byte': 'QualityTypeCode.蓝' } },
            { 'NodeDataCode.Name': '回春术', 'NodeDataCode.Equip': false } ] } } ],
        'HonghuangUpgrade': [ { 'sub': '详情_技能', 'params': { 'ID': { '$oid': '65f000000000000000000301' }, 'OBJECT_NAME': '天雷诀', 'CATEGORY': '攻击',
            'DESCRIPTION': '召唤天雷', 'LEVEL': 5, 'NumberToUpgrade': 4, 'ISUSED': true, 'QUALITYTYPE': { '$byte': 'QualityTypeCode.蓝' },
            '提升的属性': [ { '1': '攻击', '2': '+30' } ] } } ] }", "技能视图")
    {
        // Once the unequipped list holds its one entry, the reply has been applied, so tests can
        // read the view without waiting.
        WaitFor(() => Get<技能视图>().未激活列表.Count == 1, "skills");
    }

    [Fact]
    public void SkillList_SplitsEquippedAndRowAsksUpgrade()
    {
        var view = Get<技能视图>();
        var row = view.已激活列表.Single();
        Assert.Equal(("天雷诀", "攻击", 5, 3, GameManager.Instance.蓝色颜色), (row.名字, row.分类, row.等级, row.拥有数量, row.颜色));
        // 已激活数量 counts only the equipped entry, so it is 1.
        Assert.Equal(("回春术", 1), (view.未激活列表.Single().名字, view.已激活数量));
        Run("技能视图 已激活列表 0 按钮");
        // Tapping the equipped row sends HonghuangUpgrade with the skill's id.
        Assert.Equal(Thunder, WaitReceived("HonghuangUpgrade").Single());
    }

    [Fact]
    public void SkillDetail_ShowsPopup()
    {
        Open("技能视图 已激活列表 0 按钮", "技能详情视图");
        var d = Get<技能详情视图>();
        // NumberToUpgrade 4 shows as 消耗, and ISUSED shows as 是否已装备.
        Assert.Equal(("天雷诀", "攻击", "召唤天雷", 5, 4, true), (d.名字, d.分类, d.描述, d.等级, d.消耗, d.是否已装备));
        Assert.Equal((GameManager.Instance.蓝色颜色, "攻击+30"), (d.颜色, Stats(d.属性列表)));
    }

    [Fact]
    public void SkillActions_SendIdAndHideWhereDue()
    {
        // Upgrade and reset send the id and leave the popup open. Close sends nothing and hides
        // it. Equip and unequip each reopen the popup first, then send and hide.
        Buttons("技能视图 已激活列表 0 按钮", "技能详情视图", Thunder, ("升级按钮", "技能升级", false), ("重置按钮", "技能一键重置", false),
            ("关闭按钮", null, true), ("装备按钮", "技能装备", true), ("卸下按钮", "技能卸下", true));
    }
}

public class TreasureTests : ScreenTest
{
    /// <summary>
    /// This matches the ID in both the list and detail replies.
    /// </summary>
    private static readonly ObjectId Seal = new ObjectId("65f000000000000000000401");

    public TreasureTests() : base(@"{
        '洪荒_法宝列表': [ { 'sub': '洪荒_法宝列表', 'params': { 'HAVE': [
            { 'ID': { '$oid': '65f000000000000000000401' }, 'CATEGORY': '攻击', 'OBJECT_NAME': '番天印', 'LEVEL': 4, 'ISUSED': true, 'QUALITYTYPE': { '$byte': 'QualityTypeCode.红' } },
            { 'OBJECT_NAME': '紫金葫芦', 'ISUSED': false } ] } } ],
        '法宝详情': [ { 'sub': '详情_法宝', 'params': { 'ID': { '$oid': '65f000000000000000000401' }, 'OBJECT_NAME': '番天印', 'CATEGORY': '攻击', 'LEVEL': 4,
            'NumberToUpgrade': 3, 'ISUSED': true, 'QUALITYTYPE': { '$byte': 'QualityTypeCode.红' }, '提升的属性': [ { '1': '攻击', '2': '+120' } ] } } ] }", "法宝视图")
    {
        // The test waits for the unequipped 紫金葫芦 entry as the sign that the list reply has landed.
        WaitFor(() => Get<法宝视图>().未激活列表.Count == 1, "treasures");
    }

    [Fact]
    public void TreasureList_SplitsEquippedAndRowAsksDetail()
    {
        var view = Get<法宝视图>();
        var row = view.已激活列表.Single();
        Assert.Equal(("番天印", "攻击", 4, GameManager.Instance.红色颜色), (row.名字, row.分类, row.等级, row.颜色));
        Assert.Equal(("紫金葫芦", 1), (view.未激活列表.Single().名字, view.已激活数量));
        Run("法宝视图 已激活列表 0 按钮");
        // Tapping the equipped row sends 法宝详情 with the treasure's id.
        Assert.Equal(Seal, WaitReceived("法宝详情").Single());
    }

    [Fact]
    public void TreasureDetail_ShowsPopup()
    {
        Open("法宝视图 已激活列表 0 按钮", "法宝详情视图");
        var d = Get<法宝详情视图>();
        // NumberToUpgrade 3 becomes 消耗. Id is checked against the same ObjectId the list row sent.
        Assert.Equal(("番天印", "攻击", 4, 3, true, Seal), (d.名字, d.分类, d.等级, d.消耗, d.是否已装备, d.Id));
        Assert.Equal((GameManager.Instance.红色颜色, "攻击+120"), (d.颜色, Stats(d.属性列表)));
    }

    [Fact]
    public void TreasureActions_SendIdAndHideWhereDue()
    {
        // The same order as the skill actions applies here, with the 法宝 op names.
        Buttons("法宝视图 已激活列表 0 按钮", "法宝详情视图", Seal, ("升级按钮", "法宝升级", false), ("重置按钮", "法宝一键重置", false),
            ("关闭按钮", null, true), ("装备按钮", "法宝装备", true), ("卸下按钮", "法宝卸下", true));
    }
}

public class FormationTests : ScreenTest
{
    /// <summary>
    /// This matches the id under key '0' in both formation replies.
    /// </summary>
    private static readonly ObjectId Bagua = new ObjectId("65f000000000000000000501");

    /// <summary>
    /// Fields use numeric keys. In the list, '5' is expected as 拥有数量, and in the detail, '19' is
    /// expected as 消耗 and '10' as 介绍.
    /// </summary>
    public FormationTests() : base(@"{
        'FormationList': [ { 'sub': 'C_S_ZhenfaList', 'params': { '1': [
            { '0': { '$oid': '65f000000000000000000501' }, '3': '八卦阵', '2': '防御', '4': 3, '5': 2, '13': true, '7': { '$byte': 'QualityTypeCode.蓝' } },
            { '3': '鹤翼阵', '13': false } ] } } ],
        'Formation_Enable': [ { 'sub': 'GT_阵法详情', 'params': { '0': { '$oid': '65f000000000000000000501' }, '3': '八卦阵', '2': '防御', '10': '全体防御提升',
            '4': 3, '19': 2, '13': true, '7': { '$byte': 'QualityTypeCode.蓝' }, '9': [ { '1': '防御', '2': '+10%' } ] } } ] }", "阵法视图")
    {
        // The test waits for the unenabled 鹤翼阵 entry before any test reads the view.
        WaitFor(() => Get<阵法视图>().未激活列表.Count == 1, "formations");
    }

    [Fact]
    public void FormationList_SplitsEnabledAndRowAsksDetail()
    {
        var view = Get<阵法视图>();
        var row = view.已激活列表.Single();
        Assert.Equal(("八卦阵", "防御", 3, 2, GameManager.Instance.蓝色颜色), (row.名字, row.分类, row.等级, row.拥有数量, row.颜色));
        Assert.Equal(("鹤翼阵", 1), (view.未激活列表.Single().名字, view.已激活数量));
        Run("阵法视图 已激活列表 0 按钮");
        // Tapping the enabled row sends Formation_Enable with the formation's id.
        Assert.Equal(Bagua, WaitReceived("Formation_Enable").Single());
    }

    [Fact]
    public void FormationDetail_ShowsPopup()
    {
        Open("阵法视图 已激活列表 0 按钮", "阵法详情视图");
        var d = Get<阵法详情视图>();
        Assert.Equal(("八卦阵", "防御", "全体防御提升", 3, 2, true), (d.名字, d.分类, d.介绍, d.等级, d.消耗, d.是否已装备));
        Assert.Equal((GameManager.Instance.蓝色颜色, "防御+10%"), (d.颜色, Stats(d.属性列表)));
    }

    [Fact]
    public void FormationActions_SendIdAndHideWhereDue()
    {
        // Unlike skills and treasures, there is no reset step here. Upgrade keeps the popup open,
        // while close, equip and unequip each hide it.
        Buttons("阵法视图 已激活列表 0 按钮", "阵法详情视图", Bagua, ("升级按钮", "R_阵法升级", false),
            ("关闭按钮", null, true), ("装备按钮", "R_阵法装备", true), ("卸下按钮", "R_阵法卸下", true));
    }
}
