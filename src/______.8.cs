/*
 * Drives the equipment comparison popup with two slots, A and B. OnStart finds the UIView under
 * 详情页 and 装备详情 and creates the action and close commands. A C_S_EquipmentGet reply carries one
 * dictionary per slot at keys 1 and 2. On详情 fills each slot whose dictionary has entries, sets the
 * 就绪 flags to mark which slots were filled, and shows the popup. Slot A is display only, while the
 * sell, lock, unlock and equip commands all hide the popup and act on IdB.
 */
using MongoDB.Bson;
using System.Collections.Generic;
using System.Linq;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using Peppermint.DataBinding;
using UnityEngine;

public class 装备详情视图: BaseViewModel<装备详情视图>
{
    private UIView _view;
    private ICommand _出售按钮;
    private ICommand _锁定按钮;
    private ICommand _解锁按钮;
    private ICommand _装备按钮;
    
    public ObjectId IdA;
    /// <summary>
    /// Target of all four action commands, taken from slot B of the last reply.
    /// </summary>
    public ObjectId IdB;
    private Color _颜色A;
    private Color _颜色B;
    private ItemEquipmentType _分类A;
    private ItemEquipmentType _分类B;
    private string _名字A;
    private string _名字B;
    private int _等级A;
    private int _等级B;
    private bool _就绪A;
    private bool _就绪B;
    /// <summary>
    /// Read only from slot B's dictionary.
    /// </summary>
    private bool isLockB;
    public ObservableList<人物界面视图.GainItemViewModel> 属性列表A { get; } = new ObservableList<人物界面视图.GainItemViewModel>();
    public ObservableList<人物界面视图.GainItemViewModel> 属性列表B { get; } = new ObservableList<人物界面视图.GainItemViewModel>();

    protected override void OnStart()
    {
        // Looked up once at start; every Hide and Show in this class goes through this reference.
        _view = UIView.database.FirstOrDefault(p =>
            p.Id.Category == "详情页" && p.Id.Name == "装备详情");

        if (_view == null)
        {
            Debug.LogErrorFormat("{0}页面丢失", GetType().Name);
        }

        出售按钮 = new DelegateCommand(On出售按钮);
        锁定按钮 = new DelegateCommand(On锁定按钮);
        解锁按钮 = new DelegateCommand(On解锁按钮);
        装备按钮 = new DelegateCommand(On装备按钮);
        关闭按钮 = new DelegateCommand(On关闭按钮);
    }

    /// <summary>
    /// Hides before sending, so the popup closes at once, independent of any reply.
    /// </summary>
    private void On装备按钮()
    {
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.EquipmentEquip, new object[]{IdB});
    }

    private void On锁定按钮()
    {
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.EquipmentLock, new object[]{IdB});
    }
    
    private void On解锁按钮()
    {
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.EquipmentUnLock, new object[]{IdB});
    }

    private void On出售按钮()
    {
        _view.Hide();
        NetworkFactory.SendOperationEvent(OperationEventCode.EquipmentSale, new object[]{IdB});
    }

    public ICommand 出售按钮
    {
        get => _出售按钮;
        set => SetProperty(ref _出售按钮, value);
    }

    public ICommand 锁定按钮
    {
        get => _锁定按钮;
        set => SetProperty(ref _锁定按钮, value);
    }

    public ICommand 解锁按钮
    {
        get => _解锁按钮;
        set => SetProperty(ref _解锁按钮, value);
    }

    public ICommand 装备按钮
    {
        get => _装备按钮;
        set => SetProperty(ref _装备按钮, value);
    }

    void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.C_S_EquipmentGet, On详情);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.C_S_EquipmentGet, On详情);
    }

    void On关闭按钮()
    {
        _view.Hide();
    }
    
    /// <summary>
    /// Both ready flags are reset before reading, so a slot whose dictionary is empty ends up not
    /// ready.
    /// </summary>
    private void On详情(EventData response)
    {
        response.Parameters.TryReadDic(1, out Dictionary<byte, object> a);
        response.Parameters.TryReadDic(2, out Dictionary<byte, object> b);
        
        就绪A = false;
        就绪B = false;
        
        // When a is empty, the A fields and 属性列表A keep the previous reply's values; only 就绪A
        // changes.
        if (a.Count>0)
        {
            //装备A
            就绪A = true;
            // Slot fields use DicReadCode_Hongang keys, while the gain list below uses key 9 with
            // entries keyed 1 and 2.
            a.TryReadDic((byte)DicReadCode_Hongang.Name, out string name);
            a.TryReadDic((byte)DicReadCode_Hongang.Equipment_Type, out ItemEquipmentType equipmentType);
            a.TryReadDic((byte)DicReadCode_Hongang.Level, out int level);
            a.TryReadDic((byte)DicReadCode_Hongang.Quality, out QualityTypeCode qualityTypeCode);
            a.TryReadDic((byte)DicReadCode_Hongang.ObjectId, out ObjectId id);
            
            IdA = id;
            名字A = name;
            分类A = equipmentType;
            等级A = level;
            颜色A = qualityTypeCode.ToQualityColor();
            
            // Cleared only inside this branch, so gains are rebuilt whenever slot A has data, e.g.
            // a reply with two gain entries leaves exactly two rows.
            属性列表A.Clear();
            if (a.TryReadDic(9, out System.Collections.IList gainResults))
            {
                foreach (Dictionary<byte,object> dic in gainResults)
                {
                    dic.TryReadDic(1, out string 提升属性);
                    dic.TryReadDic(2, out string 提升量);
                    属性列表A.Add(new 人物界面视图.GainItemViewModel{Name = 提升属性, GainValue = 提升量});
                }
            }
        }

        if (b.Count>0)
        {
            //装备B
            就绪B = true;
            b.TryReadDic((byte)DicReadCode_Hongang.Name, out string name);
            b.TryReadDic((byte)DicReadCode_Hongang.Equipment_Type, out ItemEquipmentType equipmentType);
            b.TryReadDic((byte)DicReadCode_Hongang.Level, out int level);
            b.TryReadDic((byte)DicReadCode_Hongang.Quality, out QualityTypeCode qualityTypeCode);
            b.TryReadDic((byte)DicReadCode_Hongang.ObjectId, out ObjectId id);
            // Only slot B reads the lock flag, which feeds IsLockB.
            b.TryReadDic((byte)DicReadCode_Hongang.IsLock, out bool isLock);
            
            Debug.LogFormat("equipmentTypeB="+equipmentType.ToString());
            
            IdB = id;
            名字B = name;
            分类B = equipmentType;
            等级B = level;
            颜色B = qualityTypeCode.ToQualityColor();
            // Assigned through the property so a binding on IsLockB refreshes.
            IsLockB = isLock;
            
            属性列表B.Clear();
            if (b.TryReadDic(9, out System.Collections.IList gainResults))
            {
                foreach (Dictionary<byte,object> dic in gainResults)
                {
                    dic.TryReadDic(1, out string 提升属性);
                    dic.TryReadDic(2, out string 提升量);
                    属性列表B.Add(new 人物界面视图.GainItemViewModel{Name = 提升属性, GainValue = 提升量});
                }
            }
        }
        
        // Shown after both slots are processed, even if neither had entries.
        _view.Show();
    }

    public Color 颜色A
    {
        get => _颜色A;
        set => SetProperty(ref _颜色A, value);
    }

    public Color 颜色B
    {
        get => _颜色B;
        set => SetProperty(ref _颜色B, value);
    }

    public ItemEquipmentType 分类A
    {
        get => _分类A;
        set => SetProperty(ref _分类A, value);
    }

    public ItemEquipmentType 分类B
    {
        get => _分类B;
        set => SetProperty(ref _分类B, value);
    }

    public string 名字A
    {
        get => _名字A;
        set => SetProperty(ref _名字A, value);
    }

    public string 名字B
    {
        get => _名字B;
        set => SetProperty(ref _名字B, value);
    }

    public int 等级A
    {
        get => _等级A;
        set => SetProperty(ref _等级A, value);
    }

    public int 等级B
    {
        get => _等级B;
        set => SetProperty(ref _等级B, value);
    }

    /// <summary>
    /// True only when slot A's dictionary in the last reply had entries.
    /// </summary>
    public bool 就绪A
    {
        get => _就绪A;
        set => SetProperty(ref _就绪A, value);
    }

    public bool 就绪B
    {
        get => _就绪B;
        set => SetProperty(ref _就绪B, value);
    }

    public bool IsLockB
    {
        get => isLockB;
        set => SetProperty(ref isLockB, value);
    }
}
