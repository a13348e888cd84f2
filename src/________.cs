/*
 * Backs the top bar with the character's name, level, experience and currencies, plus a rename
 * panel and a rating button. Each time the view starts showing, it requests character info and
 * currency, and the replies arrive through two sub-event handlers that write bindable properties.
 * Rename is local UI state until confirm, which sends 新名字 to the server. The rating button sends
 * an operation, and the review screen opens only when the server answers with its own sub-event.
 */
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Photon.Pun;
using UnityEngine;
using UnityEngine.UI;
using Doozy.Runtime.UIManager.Components;
using Peppermint.DataBinding;

public class 顶部角色信息视图 : BaseViewModel<顶部角色信息视图>
{
    private string _角色名;
    private int _playerId;
    private int _等级;
    private long _经验;
    private long _经验上限;
    private long _银币;
    private long _元宝;
    private ICommand _游戏打分按钮;
    private ICommand _改名按钮;
    private ICommand _关闭改名按钮;
    private ICommand _确认改名按钮;
    private string _新名字;
    private bool _显示改名界面;

    /// <summary>
    /// Three listeners are added here and the same three handlers are removed in OnDisable, so no
    /// reply is handled while disabled.
    /// </summary>
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.GT_查询洪荒人物信息, On洪荒_人物信息);
        NetworkFactory.AddSubEventListener(SubEventCode.GT_货币更新, On货币_更新);
        NetworkFactory.AddSubEventListener(SubEventCode.GT_TAP_打开评论, OnTap_打开评论);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.GT_查询洪荒人物信息, On洪荒_人物信息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.GT_货币更新, On货币_更新);
        NetworkFactory.RemoveSubEventListener(SubEventCode.GT_TAP_打开评论, OnTap_打开评论);
    }

    void On货币_更新(EventData response)
    {
        // Reads silver from key 1 and yuanbao from key 3 as longs.
        GameUtils.TryReadDic(response.Parameters, 1, out long 银币);
        GameUtils.TryReadDic(response.Parameters, 3, out long 元宝);
        this.银币 = 银币;
        this.元宝 = 元宝;
    }

    void On洪荒_人物信息(EventData response)
    {
        // Keys: 2 player id, 3 nickname, 5 level, 6 experience, 7 experience cap.
        GameUtils.TryReadDic(response.Parameters, 3, out string 昵称);
        GameUtils.TryReadDic(response.Parameters, 5, out int 等级);
        GameUtils.TryReadDic(response.Parameters, 6, out long 经验);
        GameUtils.TryReadDic(response.Parameters, 7, out long 经验上限);
        GameUtils.TryReadDic(response.Parameters, 2, out int playerId);
        this.角色名 = 昵称;
        this.等级 = 等级;
        this.经验 = 经验;
        this.经验上限 = 经验上限;
        this.PlayerId = playerId;
        // Any info reply resets the rename input to the current nickname and closes the rename
        // panel.
        this.新名字 = 昵称;
        this.显示改名界面 = false;
    }

    protected override void OnStart()
    {
        游戏打分按钮 = new DelegateCommand(点击游戏打分按钮);
        // The rename panel starts hidden until 改名按钮 is clicked.
        显示改名界面 = false;

        改名按钮 = new DelegateCommand(点击改名按钮);
        关闭改名按钮 = new DelegateCommand(点击关闭改名按钮);
        确认改名按钮 = new DelegateCommand(点击确认改名按钮);


    }

    private void 点击确认改名按钮()
    {
        // Sends the current bound value of 新名字 as the only parameter; this method does not close
        // the panel, which closes on an info reply or the close button.
        NetworkFactory.SendOperationEvent(OperationEventCode.R_角色改名, new object[] { this.新名字 });
    }

    private void 点击关闭改名按钮()
    {
        this.显示改名界面 = false;
    }

    private void 点击改名按钮()
    {
        this.显示改名界面 = true;
    }

    private void 点击游戏打分按钮()
    {
        // Only sends the request; the review screen opens later in OnTap_打开评论 when the server's
        // sub-event arrives.
        NetworkFactory.SendOperationEvent(OperationEventCode.R_TAP_打开评论);
    }

    void OnTap_打开评论(EventData response)
    {
        // The event's payload is ignored; receiving the event is enough to open the review.
        JavaManager.Instance.OpenReview();
    }


    public string 角色名 { get => _角色名; set => SetProperty(ref _角色名, value); }
    public int PlayerId { get => _playerId; set => SetProperty(ref _playerId, value); }
    public int 等级 { get => _等级; set => SetProperty(ref _等级, value); }
    public long 经验 { get => _经验; set => SetProperty(ref _经验, value); }
    public long 经验上限 { get => _经验上限; set => SetProperty(ref _经验上限, value); }
    public long 银币 { get => _银币; set => SetProperty(ref _银币, value); }
    public long 元宝 { get => _元宝; set => SetProperty(ref _元宝, value); }
    public ICommand 游戏打分按钮 { get => _游戏打分按钮; set => SetProperty(ref _游戏打分按钮, value); }
    public ICommand 改名按钮 { get => _改名按钮; set => SetProperty(ref _改名按钮, value); }
    public ICommand 关闭改名按钮 { get => _关闭改名按钮; set => SetProperty(ref _关闭改名按钮, value); }
    public ICommand 确认改名按钮 { get => _确认改名按钮; set => SetProperty(ref _确认改名按钮, value); }
    public string 新名字 { get => _新名字; set => SetProperty(ref _新名字, value); }
    public bool 显示改名界面 { get => _显示改名界面; set => SetProperty(ref _显示改名界面, value); }


    public override void OnShowStart()
    {
        Debug.LogFormat("OnShowStart 开始更新游戏登录视图的数据");
        // Both requests go out on every show; their results arrive through On洪荒_人物信息 and On货币_更新.
        NetworkFactory.SendOperationEvent(OperationEventCode.R_人物信息);
        NetworkFactory.SendOperationEvent(OperationEventCode.R_货币更新);
    }
}
