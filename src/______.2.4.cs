/*
 * Shows 种族 entries split into two bound lists by whether each is equipped. OnShowStart sends the
 * 洪荒_种族 operation, and each 洪荒_种族列表 sub-event handled while the component is enabled rebuilds
 * 已激活列表 and 未激活列表, then sets 已激活数量. Clicking a row sends 洪荒_种族装备 with that row's ObjectId. Rows
 * are never moved locally, so the lists change only when a new 洪荒_种族列表 event arrives.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 种族视图 : BaseViewModel<种族视图>
{
    /// <summary>
    /// Backing field for 已激活数量. It changes only at the end of a list event, never on a click.
    /// </summary>
    int _已激活数量;
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_种族列表, On洪荒_种族列表);
    }
    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_种族列表, On洪荒_种族列表);
    }
    protected override void OnStart()
    {



    }

    void On洪荒_种族列表(EventData response)
    {
        // Both lists are cleared together, so entries from an earlier event never remain alongside
        // the new ones.
        已激活列表.Clear();
        未激活列表.Clear();
        if (GameUtils.TryReadDic(response.Parameters, ParameterKey.List, out IList list))
        {
            foreach (Dictionary<byte, object> item in list)
            {
                GameUtils.TryReadDic(item, ParameterKey.ListItemId, out ObjectId id);
                GameUtils.TryReadDic(item, ParameterKey.ListItemName, out string 名字);
                GameUtils.TryReadDic(item, ParameterKey.ListItemLevel, out int 等级);
                GameUtils.TryReadDic(item, ParameterKey.ListItemType, out string 分类);
                GameUtils.TryReadDic(item, ParameterKey.ListItemIsUsed, out bool 是否已装备);
                GameUtils.TryReadDic(item, ParameterKey.ListItemQualityCode, out Hope.Common.Meta.Model.QualityTypeCode 品质);

                // 颜色 starts as Color.red, but the next line always overwrites it with the color
                // derived from the quality code.
                var vm = new 种族视图.ItemViewModel { Id = id, 名字 = 名字, 分类 = 分类, 等级 = 等级, 品质 = 品质, 颜色 = Color.red, 是否已装备 = 是否已装备 };
                vm.颜色 = GameUtils.ToQualityColor(品质);
                vm.按钮 = new DelegateCommand(() =>
                {
                    点击按钮(vm);
                });
                // The 是否已装备 flag picks the list. For example, five entries with two flagged true
                // give 已激活列表 two rows, 未激活列表 three, and 已激活数量 2.
                if (是否已装备)
                    已激活列表.Add(vm);
                else
                    未激活列表.Add(vm);
            }
        }

        // The count is taken from the list after the loop, so it also drops to 0 when the reply
        // has no List parameter.
        已激活数量 = 已激活列表.Count;

    }

    void 点击按钮(ItemViewModel vm)
    {
        // Only the ObjectId is sent. The row stays in its current list until a later 洪荒_种族列表 event
        // rebuilds both lists.
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_种族装备, new object[] { vm.Id });
    }

   

    #region Model
    public class ItemViewModel : BindableObject
    {
        public ObjectId Id;

        Color _颜色;
        string _分类;
        string _名字;
        int _等级;
        int _拥有数量;
        int _升级需要数量;
        bool _是否已装备;
        QualityTypeCode _品质;
        ICommand _按钮;

        public Color 颜色 { get { return _颜色; } set { SetProperty(ref _颜色, value, nameof(颜色)); } }
        public string 分类 { get { return _分类; } set { SetProperty(ref _分类, value, nameof(分类)); } }
        public string 名字 { get { return _名字; } set { SetProperty(ref _名字, value, nameof(名字)); } }
        public int 等级 { get { return _等级; } set { SetProperty(ref _等级, value, nameof(等级)); } }
        public int 拥有数量 { get { return _拥有数量; } set { SetProperty(ref _拥有数量, value, nameof(拥有数量)); } }
        public int 升级需要数量 { get { return _升级需要数量; } set { SetProperty(ref _升级需要数量, value, nameof(升级需要数量)); } }
        public bool 是否已装备 { get { return _是否已装备; } set { SetProperty(ref _是否已装备, value, nameof(是否已装备)); } }
        public QualityTypeCode 品质 { get { return _品质; } set { SetProperty(ref _品质, value, nameof(品质)); } }
        public ICommand 按钮 { get { return _按钮; } set { SetProperty(ref _按钮, value, nameof(按钮)); } }


    }
    #endregion

    public int 已激活数量 { get { return _已激活数量; } set { SetProperty(ref _已激活数量, value, nameof(已激活数量)); } }

    public ObservableList<ItemViewModel> 已激活列表 { get; } = new ObservableList<ItemViewModel>();
    public ObservableList<ItemViewModel> 未激活列表 { get; } = new ObservableList<ItemViewModel>();

    public override void OnShowStart()
    {
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_种族, new object[] { });
    }
}
