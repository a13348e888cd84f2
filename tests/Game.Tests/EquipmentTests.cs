// Tests of 装备视图 and 装备详情视图 over the server stand-in.
using System.Linq;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Xunit;

public class EquipmentTests : GameTest
{
    /// <summary>
    /// Sword is the equipped weapon and Blade the one unequipped row. Most tests check which of the
    /// two an action sends.
    /// </summary>
    private static readonly ObjectId Sword = new ObjectId("65f000000000000000000201");
    private static readonly ObjectId Blade = new ObjectId("65f000000000000000000203");
    /// <summary>
    /// The unequipped-list query. Its arguments are the level, quality and part bytes, the storage
    /// lock flag and the page.
    /// </summary>
    private const string Query = "Item_Equipment_Inactive_Get";

    // Row keys (DicReadCode_Hongang): 0 id, 3 name, 4 level, 7 quality, 14 part; lists 16 Items, 17 Page, 18 TotalPage.
    // The unequipped page comes with the equipped list, so only the client moves the page.
    public EquipmentTests() : base(@"{
        'Item_Equipment_Active_Get': [
            { 'sub': 'Item_Equipment_Active_Result', 'params': { '16': [
                { '0': { '$oid': '65f000000000000000000201' }, '3': '青锋剑', '14': { '$byte': 'ItemEquipmentType.武器' }, '4': 10, '7': { '$byte': 'QualityTypeCode.蓝' } },
                { '0': { '$oid': '65f000000000000000000202' }, '3': '铁盔', '14': { '$byte': 'ItemEquipmentType.头盔' } } ] } },
            { 'sub': 'Item_Equipment_Inactive_Result', 'params': { '17': 1, '18': 2, '16': [
                { '0': { '$oid': '65f000000000000000000203' }, '3': '玄铁剑', '14': { '$byte': 'ItemEquipmentType.武器' }, '4': 20, '7': { '$byte': 'QualityTypeCode.红' } } ] } } ],
        'Item_Equipment_Onekey': [ { 'sub': 'Item_Equipment_Onekey_Result', 'params': { } } ],
        'Item_Equipment_Inactive_Active': [ { 'sub': 'C_S_EquipmentGet', 'params': {
            '1': { '3': '青锋剑' },
            '2': { '0': { '$oid': '65f000000000000000000203' }, '3': '玄铁剑', '14': { '$byte': 'ItemEquipmentType.武器' }, '4': 20, '7': { '$byte': 'QualityTypeCode.红' },
                   '15': true, '9': [ { '1': '攻击', '2': '+160' } ] } } } ],
        'EquipmentEquip': [
            { 'sub': 'Item_Equipment_Inactive_Delete_Result', 'params': { '16': { '$oid': '65f000000000000000000203' } } },
            { 'sub': 'Item_Equipment_Active_Add_Result', 'params': { '0': { '$oid': '65f000000000000000000203' }, '3': '玄铁剑', '14': { '$byte': 'ItemEquipmentType.武器' } } },
            { 'sub': 'Item_Equipment_Active_Delete_Result', 'params': { '16': { '$oid': '65f000000000000000000202' } } },
            { 'sub': 'Item_Equipment_Inactive_Add_Result', 'params': { '0': { '$oid': '65f000000000000000000201' } } } ] }")
    {
        // Every test starts with the view shown and both lists handled: one unequipped row and the
        // weapon slot named.
        Connect();
        Run("show 装备视图");
        WaitFor(() => View.ItemList.Count == 1 && View.武器.名字 == "青锋剑", "equipment");
    }

    private 装备视图 View => Get<装备视图>();

    /// <summary>
    /// Bubble texts joined with ';' in the order they were shown.
    /// </summary>
    private string Bubbles => string.Join(";", Get<冒泡消息视图>().ItemViewModel.Select(m => m.Content));

    /// <summary>
    /// Waits until the latest query's arguments equal args exactly and in order. With no query yet,
    /// LastOrDefault gives null and the check stays false.
    /// </summary>
    private void WaitQuery(params object[] args) => WaitFor(() => Received(Query).LastOrDefault()?.SequenceEqual(args) == true, "query " + string.Join(",", args));

    private void OpenDetail()
    {
        Run("装备视图 ItemList 0 按钮");
        WaitFor(() => Scene.Views["装备详情视图"].isVisible, "equipment detail");
    }

    [Fact]
    public void Load_AsksBothListsAndFillsSlotsAndRows()
    {
        Assert.Single(Received("Item_Equipment_Active_Get"));
        // The first query asks for page 1 with every filter at 0 and the lock off.
        Assert.Equal(new object[] { (byte)0, (byte)0, (byte)0, false, 1 }, Received(Query).Single());
        Assert.Equal((10, GameManager.Instance.蓝色颜色, Sword), (View.武器.等级, View.武器.颜色, View.武器.Id));
        // The helmet comes from the reply. The necklace has no item, so its slot shows 无.
        Assert.Equal(("铁盔", "无"), (View.头盔.名字, View.项链.名字));
        var row = View.ItemList.Single();
        Assert.Equal(("玄铁剑", 20, ItemEquipmentType.武器, GameManager.Instance.红色颜色), (row.名字, row.等级, row.分类, row.颜色));
        // Page 1 of 2 comes from keys 17 and 18 of the unequipped reply.
        Assert.Equal((1, 2), (View.当前页, View.总页数));
    }

    [Fact]
    public void Filters_NamedOptionsAndQueryOnChangeWithByteValues()
    {
        // The first option is skipped; the rest name the qualities.
        Assert.Equal(new[] { "白", "绿", "蓝", "红" }, View.QualityOptions.Skip(1));
        Run("装备视图 LevelIndex=3");
        // Setting the same index twice sends one query, so the initial query plus level, quality
        // and part make 4.
        Run("装备视图 LevelIndex=3");
        Run("装备视图 QualityIndex=2");
        Run("装备视图 PartIndex=5");
        WaitQuery((byte)3, (byte)2, (byte)5, false, 1);
        Assert.Equal(4, Received(Query).Count);
    }

    [Fact]
    public void Paging_BubblesAtBothBoundsElseQueriesNewPage()
    {
        // On page 1, going back only shows a bubble. Going forward moves to page 2 of 2 and
        // queries it. Going forward again only bubbles, so there are 2 queries in all.
        Run("装备视图 上一页按钮");
        Assert.Equal("前面没有数据了", Bubbles);
        Run("装备视图 下一页按钮");
        Assert.Equal(2, View.当前页);
        Run("装备视图 下一页按钮");
        Assert.Equal("前面没有数据了;后面没有数据了", Bubbles);
        WaitQuery((byte)0, (byte)0, (byte)0, false, 2);
        Assert.Equal(2, Received(Query).Count);
    }

    [Fact]
    public void Storage_FlipsLockAndQueriesPageOne()
    {
        Run("装备视图 下一页按钮");
        // Storage sets IsLock and goes back to page 1, although the page was 2.
        Run("装备视图 仓库按钮");
        Assert.True(View.IsLock);
        WaitQuery((byte)0, (byte)0, (byte)0, true, 1);
    }

    [Fact]
    public void OneKeySale_SendsQualityThenRequeriesPageOne()
    {
        Run("装备视图 下一页按钮");
        // Each sale sends its quality byte (1 to 4) and is followed by a query. The 2 earlier
        // queries plus 4 give 6. The last query asks for page 1, and the view shows page 1 of 1.
        foreach (var colour in new[] { "白", "绿", "蓝", "红" }) Run("装备视图 一键出售" + colour + "色按钮");
        WaitFor(() => Received(Query).Count == 6, "queries after the sales");
        Assert.Equal(new object[] { (byte)1, (byte)2, (byte)3, (byte)4 }, Received("Item_Equipment_Onekey").Select(a => a.Single()));
        Assert.Equal(1, Received(Query).Last()[4]);
        Assert.Equal((1, 1), (View.当前页, View.总页数));
    }

    [Fact]
    public void Tap_RowAndSlotAskForDetail()
    {
        Run("装备视图 ItemList 0 按钮");
        Run("装备视图 武器 按钮");
        WaitFor(() => Received("Item_Equipment_Inactive_Active").Count == 2, "two taps");
        // A row sends its own id and a slot sends the equipped item's id, in tap order.
        Assert.Equal(new object[] { Blade, Sword }, Received("Item_Equipment_Inactive_Active").Select(a => a.Single()));
    }

    [Fact]
    public void EmptySlotTap_ShowsTipAndSendsNothing()
    {
        Run("装备视图 项链 按钮");
        Assert.Equal("该部位还未装备", Get<小提示视图>().Message);
        Assert.True(Scene.Views["小提示视图"].isVisible);
        Run("装备视图 ItemList 0 按钮");
        WaitReceived("Item_Equipment_Inactive_Active");
        // Only the row tap reached the server, which shows the empty slot sent nothing.
        Assert.Equal(Blade, Received("Item_Equipment_Inactive_Active").Single().Single());
    }

    [Fact]
    public void Updates_AddAndRemoveRowsAndSlots()
    {
        // The equip reply removes Blade from the rows, puts it in the weapon slot, clears the
        // helmet slot (id ...202) and adds Sword as a row.
        OpenDetail();
        Run("装备详情视图 装备按钮");
        WaitFor(() => View.ItemList.Count == 1 && View.ItemList[0].Id == Sword, "row swapped");
        WaitFor(() => View.头盔.名字 == "无", "helmet slot reset");
        Assert.Equal((Blade, "玄铁剑"), (View.武器.Id, View.武器.名字));
    }

    [Fact]
    public void Compare_ShowsBothItems()
    {
        OpenDetail();
        var detail = Get<装备详情视图>();
        // A is the equipped item, sent with only its name. B is the tapped item: key 15 marks it
        // locked and key 9 holds its attributes.
        Assert.Equal((true, true, "青锋剑", "玄铁剑"), (detail.就绪A, detail.就绪B, detail.名字A, detail.名字B));
        Assert.Equal((20, GameManager.Instance.红色颜色, true, Blade), (detail.等级B, detail.颜色B, detail.IsLockB, detail.IdB));
        Assert.Equal("攻击+160", string.Join(";", detail.属性列表B.Select(a => a.Name + a.GainValue)));
    }

    [Fact]
    public void Actions_HideAndSendItemB_CloseHides()
    {
        // 装备 last: its reply swaps the rows.
        var ops = new[] { ("关闭", null), ("锁定", "EquipmentLock"), ("解锁", "EquipmentUnLock"), ("出售", "EquipmentSale"), ("装备", "EquipmentEquip") };
        // The popup is reopened for each button, since each button closes it.
        foreach (var (button, op) in ops)
        {
            OpenDetail();
            Run("装备详情视图 " + button + "按钮");
            Assert.False(Scene.Views["装备详情视图"].isVisible);
            if (op != null) Assert.Equal(Blade, WaitReceived(op).Single());
        }
    }
}

public class EquippedListWithoutItemsTests : GameTest
{
    /// <summary>
    /// The reply lacks key 16, the item list.
    /// </summary>
    public EquippedListWithoutItemsTests() : base("{ 'Item_Equipment_Active_Get': [ { 'sub': 'Item_Equipment_Active_Result', 'params': { } } ] }")
    {
    }

    [Fact]
    public void EquippedListWithoutItems_LeavesSlotsEmptyWithoutThrowing()
    {
        Connect();
        Run("show 装备视图");
        // Waits for either the handler's log line or any exception, so a failure cannot hang the
        // test.
        WaitFor(() => Logged("On洪荒_装备_已装备列表:") || Logged("EXCEPTION"), "equipped list");
        Assert.False(Logged("EXCEPTION"));
        Assert.Equal("无", Get<装备视图>().武器.名字);
    }
}
