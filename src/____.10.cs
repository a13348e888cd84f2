/*
 * Drives the home screen's activity list. When the view starts showing, it asks the server for the
 * activity list and, half a second later, for the battle report. The server's activity-list
 * sub-event arrives in On洪荒_活动列表, which rebuilds the bindable 活动列表 from scratch. Each row carries
 * its own command, so clicking a row sends a load-node signal and a boss-challenge operation
 * carrying that row's Id. The reply listener is registered only while the component is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Doozy.Runtime.UIManager.Containers;
using Hope.Common;
using Hope.Common.Code;
using Photon.Pun;
using UnityEngine;
using Doozy.Runtime.UIManager;
using System.Linq;
using Doozy.Runtime.Signals;
using Peppermint.DataBinding;

public class 首页视图: BaseViewModel<首页视图>
{
  /// <summary>
  /// Found in OnStart by matching category "主页面" and name "首页" in the Doozy UIView database; stays
  /// null if no entry matches, and an error is logged.
  /// </summary>
  public UIView HomeView;

 

  /// <summary>
  /// Bound list of activity rows; every list reply clears it and refills it, so it always mirrors
  /// only the latest reply.
  /// </summary>
  public ObservableList<ItemViewModel> 活动列表 { get; set; } = new ObservableList<ItemViewModel>();

  /// <summary>
  /// One bindable activity row; each setter goes through SetProperty with the property name passed
  /// explicitly so bound UI is notified.
  /// </summary>
  public class ItemViewModel: BindableObject
  {
    public short Id;
    private string _名字;
    private string _类型;
    private int _最低等级;
    private int _最高等级;
    private ICommand _按钮;
    public string 名字 { get => _名字; set => SetProperty(ref _名字, value, nameof(名字)); }
    public string 类型 { get => _类型; set => SetProperty(ref _类型, value, nameof(类型)); }
    public int 最低等级 { get => _最低等级; set => SetProperty(ref _最低等级, value, nameof(最低等级)); }
    public int 最高等级 { get => _最高等级; set => SetProperty(ref _最高等级, value, nameof(最高等级)); }
    public ICommand 按钮 { get => _按钮; set => SetProperty(ref _按钮, value, nameof(按钮)); }

    /// <summary>
    /// This default command sends a "活动列表" signal built from 类型, but rows built in On洪荒_活动列表
    /// overwrite 按钮 with their own command.
    /// </summary>
    public ItemViewModel()
    {
        按钮 = new DelegateCommand(点击按钮);
    }

    private void 点击按钮()
    {
        Debug.LogFormat("发送信号:{0},{1}", "活动列表","点击"+类型+"活动");
        Signal.Send("活动列表", "点击" + 类型 + "活动");
    }
  }

  private void OnEnable()
  {
    // Paired with the removal in OnDisable so a disabled view never receives list replies.
    NetworkFactory.AddSubEventListener(SubEventCode.GT_查询洪荒活动列表, On洪荒_活动列表);
  }

  private void OnDisable()
  {
    NetworkFactory.RemoveSubEventListener(SubEventCode.GT_查询洪荒活动列表, On洪荒_活动列表);
  }

  void On洪荒_活动列表(EventData response)
  {
    // Cleared before reading, so a reply without key 1 leaves the list empty rather than stale.
    活动列表.Clear();

    if (GameUtils.TryReadDic(response.Parameters, 1, out IList activities))
    {
        // Each entry must be a Dictionary<byte, object>, because the foreach casts to that type;
        // fields are read from keys 0 (short id), 1 (type), 3 (name), 11 and 12 (level range).
        foreach (Dictionary<byte, object> 活动 in activities)
        {

            GameUtils.TryReadDic(活动, 0, out short id);
            GameUtils.TryReadDic(活动, 1, out string 类型);
            GameUtils.TryReadDic(活动, 3, out string 名字);
            GameUtils.TryReadDic(活动, 11, out int 最低等级);
            GameUtils.TryReadDic(活动, 12, out int 最高等级);

            var vm = new ItemViewModel()
            {
                Id = id,
                名字 = 名字,
                类型 = 类型,
                最低等级 = 最低等级,
                最高等级 = 最高等级,
            };

            // The lambda captures this row's vm, so each row's click reports its own Id rather
            // than the last row's.
            vm.按钮 = new DelegateCommand(() => { 点击按钮(vm); });

            活动列表.Add(vm);
        }
    }
  }

  private void 点击按钮(ItemViewModel vm)
  {
        Debug.LogFormat("怪物ID="+ vm.Id.ToString());
        // The signal goes out first, then the challenge request with the row's Id as the only
        // parameter.
        Signal.Send("加载节点", "副本活动");
        NetworkFactory.SendOperationEvent(OperationEventCode.R_boss挑战_怪物ID, new object[] { vm.Id });
  }

  protected override void OnStart()
  {
    HomeView = UIView.database.FirstOrDefault(p => p.Id.Category == "主页面" && p.Id.Name == "首页");

    if (HomeView == null)
    {
      Debug.LogErrorFormat("HomeView页面丢失");
    }
  }


  public override void OnShowStart()
  {
    NetworkFactory.SendOperationEvent(OperationEventCode.R_查询洪荒活动列表);
    StartCoroutine(CheckBattleAsync());
  }

  IEnumerator CheckBattleAsync()
  {
    // Delays the battle-report request by 0.5 seconds so it goes out after the list request sent
    // in OnShowStart.
    yield return new WaitForSeconds(.5f);
    NetworkFactory.SendOperationEvent(OperationEventCode.R_打开战报);
  }
}
