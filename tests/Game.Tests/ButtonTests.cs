// Tests of the button components and small MonoBehaviours: 读取配置, 红点控制器, GraphNodeLoader, ChannelSelector, AutoDestroy.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ButtonTests : GameTest
{
    /// <summary>
    /// The badge object held by the 红点控制器 component on the scene's button of that name.
    /// </summary>
    private GameObject Badge => Scene.Buttons["红点控制器"].GetComponent<红点控制器>().RedItem;

    /// <summary>
    /// First target of the channel config whose value equals channel. Single fails if the value is
    /// missing or repeated.
    /// </summary>
    private GameObject Target(string channel) => Scene.ChannelSelector.configs.Single(c => c.value == channel).targets[0];

    [Fact]
    public void 读取配置_ShowsTheAnnouncementInTheNoticeBox()
    {
        Run("tap 读取配置");
        WaitFor(() => Scene.Views["提示框视图"].isVisible, "notice");
        Assert.Equal("开服公告", Get<提示框视图>().Title);
        Assert.Equal("欢迎", Get<提示框视图>().Message);
    }

    [Fact]
    public void 读取配置_UnknownId_ShowsConfigError()
    {
        // An id with no config entry. The notice then carries the button's name as title and the
        // id in the message.
        Scene.Buttons["读取配置"].GetComponent<读取配置>().Id = 9;
        Run("tap 读取配置");
        WaitFor(() => Scene.Views["提示框视图"].isVisible, "notice");
        Assert.Equal("读取配置", Get<提示框视图>().Title);
        Assert.Equal("配置错误(9)", Get<提示框视图>().Message);
    }

    [Fact]
    public void 红点控制器_BadgeShownUntilClickedThenRemembered()
    {
        Assert.True(Badge.activeSelf);
        Run("tap 红点控制器");
        Assert.False(Badge.activeSelf);
        // The stored flag is what hides the badge in a fresh scene, as the next test shows.
        Assert.Equal(1, PlayerPrefs.GetInt("红点新活动"));
    }

    [Fact]
    public void 红点控制器_SeenFlagAlreadySet_BadgeHiddenAtStart()
    {
        PlayerPrefs.SetInt("红点新活动", 1);
        // Reset and a new scene make the controller read the flag set above when it starts.
        Host.Reset();
        var scene = GameScene.Start();
        Assert.False(scene.Buttons["红点控制器"].GetComponent<红点控制器>().RedItem.activeSelf);
    }

    [Fact]
    public void GraphNodeLoader_ClickSendsItsSignalAndOpensTheNode()
    {
        Assert.False(Scene.Views["首页视图"].isVisible);
        Run("tap GraphNodeLoader");
        Assert.True(Scene.Views["首页视图"].isVisible);
    }

    [Fact]
    public void ChannelSelector_ShowsOnlyTheChannelsTargets()
    {
        Assert.True(Target("TapTap").activeSelf);
        Assert.False(Target("Official").activeSelf);
        Scene.ChannelSelector.StringValue = "Huawei";
        Assert.True(Target("Huawei").activeSelf);
        Assert.False(Target("TapTap").activeSelf);
    }

    [Fact]
    public void ChannelSelector_ChannelInOtherCase_StillMatches()
    {
        JavaManager.ChannelType = "XIAOMI";
        try
        {
            // The channel is read when the scene starts, hence the reset. XIAOMI must match the
            // config value Xiaomi regardless of case. ChannelType is static, so the finally puts
            // TapTap back for the tests that follow.
            Host.Reset();
            var configs = GameScene.Start().ChannelSelector.configs;
            Assert.True(configs.Single(c => c.value == "Xiaomi").targets[0].activeSelf);
            Assert.False(configs.Single(c => c.value == "TapTap").targets[0].activeSelf);
        }
        finally
        {
            JavaManager.ChannelType = nameof(ChannelType.TapTap);
        }
    }

    [Fact]
    public void AutoDestroy_BubbleRowFadesThenRemovesItself()
    {
        冒泡消息视图.ShowMessage("获得银币");
        var row = Get<冒泡消息视图>().ItemViewModel.Single();
        // At 0.6 s the row is still listed. By 1.2 s it has faded and removed itself.
        Seconds(0.6f);
        Assert.Contains(row, Get<冒泡消息视图>().ItemViewModel);
        Seconds(0.6f);
        Assert.Empty(Get<冒泡消息视图>().ItemViewModel);
    }
}
