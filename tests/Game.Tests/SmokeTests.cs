using System.Linq;
using Xunit;

public class SmokeTests : GameTest
{
    public SmokeTests() : base(@"{
        'Auth': [ { 'response': 0, 'debug': '', 'params': { '1': [], '2': true, '3': true, '4': '', '5': false, '6': 1, '7': '一区' } } ],
        'EnterGame': [ { 'response': 0, 'debug': '', 'params': { '1': { '$oid': '65f000000000000000000001' }, '2': { '$byte': 1 }, '3': '张三', '4': 1001, '5': 1, '6': false, '7': false, '8': 12 } } ],
        'ItemList': [ { 'sub': 'C_S_ItemList', 'params': { '1': [ { '0': { '$oid': '65f000000000000000000002' }, '3': '灵石', '5': 3, '7': { '$byte': 'QualityTypeCode.绿' } } ] } } ] }")
    {
    }

    [Fact]
    public void AccountLoginEntersGame()
    {
        Run("游戏登录视图 账号=alice");
        Run("游戏登录视图 密码=secret");
        Run("游戏登录视图 立即登录按钮");
        WaitFor(() => Get<游戏登录视图>().网络状态 == "成功进入游戏", "enter");
        Run("show 道具视图");
        WaitFor(() => Get<道具视图>().ItemList.Count == 1, "items");
        Assert.Equal("灵石", Get<道具视图>().ItemList.First().名字);
        Assert.Equal(12, Get<顶部角色信息视图>().等级);
    }
}
