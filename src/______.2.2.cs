/*
 * Binds a list of items from the TotalPayList reply together with a text about the ad-free status.
 * OnShowStart requests the list. The handler clears and refills ItemList, then sets 免广告特权说明 from
 * the Result flag and the end time. Each item's command sends a FuliLunniu operation with that
 * item's Id. A separate FuliLunniuShowAd event passes the user id and the content id to
 * JavaManager.ShowAd.
 */
using System.Collections;
using System.Collections.Generic;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using UnityEngine;

public class 广告界面视图 : BaseViewModel<广告界面视图> {
    public ObservableList<ItemViewModel> ItemList { get; set; } = new();

    private string _免广告特权说明;

    public class ItemViewModel : BindableObject {
        private int _id;
        private string _icon;
        private string _name;
        private TotalPayItemStatus _status;
        private ICommand _按钮;

        public int Id {
            get => _id;
            set => this.SetProperty(ref _id, value);
        }

        public string Icon {
            get => _icon;
            set => this.SetProperty(ref _icon, value);
        }

        public string Name {
            get => _name;
            set => this.SetProperty(ref _name, value);
        }

        public TotalPayItemStatus Status {
            get => _status;
            set => this.SetProperty(ref _status, value);
        }

        public ICommand 按钮 {
            get => _按钮;
            set => this.SetProperty(ref _按钮, value);
        }
    }

    /// <summary>
    /// Both handlers are attached only while the component is enabled.
    /// </summary>
    private void OnEnable() {
        NetworkFactory.AddSubEventListener(SubEventCode.TotalPayList, On广告特权信息);
        NetworkFactory.AddSubEventListener(SubEventCode.FuliLunniuShowAd, On福利_加载聚合广告);
    }

    private void OnDisable() {
        NetworkFactory.RemoveSubEventListener(SubEventCode.TotalPayList, On广告特权信息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.FuliLunniuShowAd, On福利_加载聚合广告);
    }

    private void On福利_加载聚合广告(ExitGames.Client.Photon.EventData response) {
        _ = response.Parameters.TryReadDic((byte)ParameterCode.ContentId, out string contentId);
        // The user id is sent as a string together with the content id taken from the event.
        JavaManager.Instance.ShowAd(GameManager.UserId.ToString(), contentId);
    }

    protected override void OnStart() {
    }

    void On广告特权信息(ExitGames.Client.Photon.EventData response) {
        _ = response.Parameters.TryReadDic((byte)ParameterCode.ArrayList, out IList resultList);
        
        _ = response.Parameters.TryReadDic((byte)ParameterCode.Time, out System.DateTime endTime);
        _ = response.Parameters.TryReadDic((byte)ParameterCode.Result,
            out bool result);
        Debug.LogFormat("--- On广告特权信息=" + resultList.Count);

        this.ItemList.Clear();
        foreach (Dictionary<byte, object> m in resultList) {
            // Item fields are read with ParameterCode keys.
            _ = m.TryReadDic((byte)ParameterCode.Id, out int id);
            _ = m.TryReadDic((byte)ParameterCode.Name, out string name);
            _ = m.TryReadDic((byte)ParameterCode.Icon, out string icon);
            _ = m.TryReadDic((byte)ParameterCode.Status,
                out TotalPayItemStatus status);
            var vm = new ItemViewModel {
                Id = id,
                Name = name,
                Icon = icon,
                Status = status,
            };
            // Capturing vm ties each command to its own item's Id.
            vm.按钮 = new DelegateCommand(() => OnClickItem(vm));
            ItemList.Add(vm);
            Debug.Log("--- 广告=" + vm.Name);
        }

        // When Result is true the end date is shown. The escaped colons in the format string are
        // printed as literal colons rather than the culture's time separator; year, month and day
        // are followed by literal unit characters.
        if (result) {
            this.免广告特权说明 = "免广告截止日期:\n" + endTime.ToString("yyyy年MM月dd日HH\\:mm\\:ss");
        }
        else {
            // Without the flag, endTime is not used and a fixed message is shown instead.
            this.免广告特权说明 = "未获得免广告特权(月卡)";
        }
    }

    public string 免广告特权说明 {
        get => _免广告特权说明;
        set => this.SetProperty(ref _免广告特权说明, value);
    }

    private void OnClickItem(ItemViewModel vm) {
        NetworkFactory.SendOperationEvent(OperationEventCode.FuliLunniu, vm.Id);
    }

    public override void OnShowStart() {
        Debug.LogFormat("广告界面 on show start");
        // Each show requests a new list, which reaches On广告特权信息.
        NetworkFactory.SendOperationEvent(OperationEventCode.TotalPayList);
    }
}
