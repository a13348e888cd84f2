/*
 * Keeps two bindable lists of items that the server sends, split by each item's equip flag.
 * OnShowStart asks for the list. The HonghuangList handler, subscribed only while the component is
 * enabled, then rebuilds both lists and updates 已激活数量. Each item gets its own command, which sends
 * an upgrade request carrying that item's Id.
 */
using System.Collections;
using System.Collections.Generic;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

public class 技能视图 : BaseViewModel<技能视图> {

    public ObservableList<ItemViewModel> 已激活列表 { get; } = new();
    public ObservableList<ItemViewModel> 未激活列表 { get; } = new();

    public class ItemViewModel : BindableObject {
        public ObjectId Id;
        private Color _颜色;
        private string _分类;
        private string _名字;
        private int _等级;
        private int _拥有数量;
        private int _升级需要数量;
        private QualityTypeCode _品质;
        private ICommand _按钮;

        public Color 颜色 {
            get => _颜色;
            set => SetProperty(ref _颜色, value);
        }

        public string 分类 {
            get => _分类;
            set => SetProperty(ref _分类, value);
        }

        public string 名字 {
            get => _名字;
            set => SetProperty(ref _名字, value);
        }

        public int 等级 {
            get => _等级;
            set => SetProperty(ref _等级, value);
        }

        public int 拥有数量 {
            get => _拥有数量;
            set => SetProperty(ref _拥有数量, value);
        }

        public int 升级需要数量 {
            get => _升级需要数量;
            set => SetProperty(ref _升级需要数量, value);
        }

        public QualityTypeCode 品质 {
            get => _品质;
            set => SetProperty(ref _品质, value);
        }

        public ICommand 按钮 {
            get => _按钮;
            set => SetProperty(ref _按钮, value);
        }
    }

    /// <summary>
    /// The handler is attached only while the component is enabled, so replies that arrive while it
    /// is disabled are not applied.
    /// </summary>
    private void OnEnable() {
        NetworkFactory.AddSubEventListener(SubEventCode.HonghuangList, On洪荒_技能列表);

    }

    private void OnDisable() {
        NetworkFactory.RemoveSubEventListener(SubEventCode.HonghuangList, On洪荒_技能列表);

    }

    protected override void OnStart() {
    }

    void On洪荒_技能列表(ExitGames.Client.Photon.EventData response) {
        // Both lists are cleared first, so a reply without an ArrayList entry leaves them empty
        // and sets the count to zero.
        已激活列表.Clear();
        未激活列表.Clear();
        if (response.Parameters.TryReadDic((byte)ParameterCode.ArrayList, out IList resultList)) {
            foreach (Dictionary<byte, object> m in resultList) {
                // The read results are discarded, so an item is built whatever keys are present.
                _ = m.TryReadDic((byte)NodeDataCode.Id, out ObjectId id);
                _ = m.TryReadDic((byte)NodeDataCode.Name, out string name);
                _ = m.TryReadDic((byte)NodeDataCode.Category, out string category);
                _ = m.TryReadDic((byte)NodeDataCode.Times, out int times);
                _ = m.TryReadDic((byte)NodeDataCode.Level, out int level);
                _ = m.TryReadDic((byte)NodeDataCode.Equip, out bool isEquip);
                _ = m.TryReadDic((byte)NodeDataCode.QualityTypeCode, out QualityTypeCode quality);
                var vm = new ItemViewModel {
                    Id = id,
                    名字 = name,
                    拥有数量 = times,
                    品质 = quality,
                    颜色 = Color.red,
                    分类 = category,
                    等级 = level,
                };
                // The red set in the initializer is replaced here by the color for the item's
                // quality.
                vm.颜色 = GameUtils.ToQualityColor(quality);
                // The lambda captures this item's vm, so each button sends its own Id.
                vm.按钮 = new DelegateCommand(() => 点击按钮(vm));
                if (isEquip) {
                    已激活列表.Add(vm);
                }
                else {
                    未激活列表.Add(vm);
                }
            }
        }

        // The count is set once, after every item has been sorted into one of the two lists.
        已激活数量 = 已激活列表.Count;
    }

    private void 点击按钮(ItemViewModel vm) {
        NetworkFactory.SendOperationEvent(OperationEventCode.HonghuangUpgrade, vm.Id);
    }

    private int _已激活数量;

    public int 已激活数量 {
        get => _已激活数量;
        set => this.SetProperty(ref _已激活数量, value);
    }

    public override void OnShowStart() {
        // The reply comes back through On洪荒_技能列表, so the lists refresh on every show.
        NetworkFactory.SendOperationEvent(OperationEventCode.HonghuangList);
    }
}
