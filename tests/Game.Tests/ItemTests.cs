// Tests of 道具视图 and 道具详情视图 over the server stand-in.
using System.Linq;
using MongoDB.Bson;
using Xunit;

public class ItemTests : GameTest
{
    /// <summary>
    /// This is the same ObjectId as the '$oid' in the replies, so the asserts can compare the id
    /// the client sends with the id the server returned.
    /// </summary>
    private static readonly ObjectId Pill = new ObjectId("65f000000000000000000101");

    /// <summary>
    /// '$byte' carries the enum member as text, QualityTypeCode.绿, which the views map to 绿色颜色. The
    /// Item_Use reply is an item list with no '1' list, which the last test relies on.
    /// </summary>
    public ItemTests() : base(@"{
        'ItemList': [ { 'sub': 'C_S_ItemList', 'params': { '1': [ { '0': { '$oid': '65f000000000000000000101' }, '3': '回春丹', '5': 12, '7': { '$byte': 'QualityTypeCode.绿' } } ] } } ],
        'ItemGet': [ { 'sub': 'C_S_ItemGet', 'params': { '0': { '$oid': '65f000000000000000000101' }, '3': '回春丹', '10': '恢复生命', '5': 12,
                       '7': { '$byte': 'QualityTypeCode.绿' }, '9': [ { '1': '生命', '2': '+500' } ] } } ],
        'Item_Use': [ { 'sub': 'C_S_ItemList', 'params': { } } ] }")
    {
        // Every test starts with the item view shown and its one row already received.
        Connect();
        Run("show 道具视图");
        WaitFor(() => Get<道具视图>().ItemList.Count == 1, "item rows");
    }

    private void OpenDetail()
    {
        Run("道具视图 ItemList 0 按钮");
        WaitFor(() => Scene.Views["道具详情视图"].isVisible, "item detail");
    }

    [Fact]
    public void ItemList_ShowsRowsAndRowAsksForDetail()
    {
        var row = Get<道具视图>().ItemList.Single();
        Assert.Equal(("回春丹", 12), (row.名字, row.拥有数量));
        Assert.Equal(GameManager.Instance.绿色颜色, row.颜色);
        Run("道具视图 ItemList 0 按钮");
        // Tapping a row sends ItemGet with one argument, the row's ObjectId.
        Assert.Equal(Pill, WaitReceived("ItemGet").Single());
    }

    [Fact]
    public void ItemDetail_ShowsPopupWithStats()
    {
        OpenDetail();
        var detail = Get<道具详情视图>();
        Assert.Equal(("回春丹", "恢复生命", 12, Pill), (detail.名字, detail.描述, detail.拥有数量, detail.Id));
        Assert.Equal(GameManager.Instance.绿色颜色, detail.颜色);
        // Each stat joins '1' and '2' from the '9' list, giving a single row.
        Assert.Equal("生命 +500", string.Join(";", detail.属性列表.Select(a => a.Name + " " + a.GainValue)));
    }

    [Fact]
    public void ItemUse_SendsIdAndHides_CloseHides()
    {
        OpenDetail();
        Run("道具详情视图 关闭按钮");
        Assert.False(Scene.Views["道具详情视图"].isVisible);
        OpenDetail();
        Run("道具详情视图 使用按钮");
        // The detail hides at once on use, before the server has seen Item_Use.
        Assert.False(Scene.Views["道具详情视图"].isVisible);
        Assert.Equal(Pill, WaitReceived("Item_Use").Single());
    }

    [Fact]
    public void ItemList_ReplyWithoutList_LeavesListEmpty()
    {
        OpenDetail();
        Run("道具详情视图 使用按钮");
        // The Item_Use reply has no '1' list, so the item list is emptied rather than kept.
        WaitFor(() => Get<道具视图>().ItemList.Count == 0, "list emptied");
    }
}
