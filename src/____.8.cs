/*
 * A Unity view model for an equipment screen. It holds ten fixed slot entries for equipped items
 * and a paged, filterable list of unequipped items, and fills both from server result events.
 * OnStart builds the slot list, filter options and commands, and OnShowStart asks the server for
 * the equipped items and the first page. Changing a filter index, toggling IsLock, paging, or
 * finishing a one-key sale all go through 查询数据, which sends the current filters and page. The
 * reply replaces ItemList and the page counters. Add and delete events patch the two lists in
 * place, and OnEnable/OnDisable attach and detach the handlers as a pair.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Hope.Common.Meta.Model;
using MongoDB.Bson;
using Peppermint.DataBinding;
using UnityEngine;

/// <summary>
/// The bindable properties here are observed by the UI through SetProperty. Handlers mutate the
/// existing slot objects instead of replacing them, so bindings to 武器 and the other slots see every
/// change.
/// </summary>
public class 装备视图 : BaseViewModel<装备视图>
{
    /// <summary>
    /// 未装备列表
    /// </summary>
    public ObservableList<ItemViewModel> ItemList { get; } = new ObservableList<ItemViewModel>();

    private int _levelIndex;
    private int _qualityIndex;
    private int _partIndex;
    private string[] _levelOptions;
    private string[] _qualityOptions;
    private string[] _partOptions;
    private bool _isLock;
    private int _总页数;
    private int _当前页;
    private ICommand _上一页按钮;
    private ICommand _下一页按钮;
    private ICommand _仓库按钮;
    private ICommand _一键出售白色按钮;
    private ICommand _一键出售绿色按钮;
    private ICommand _一键出售蓝色按钮;
    private ICommand _一键出售红色按钮;

    /// <summary>
    /// Filled in OnStart with references to the ten slot properties. The handlers look slots up
    /// here by 分类 or Id. If a slot property is reassigned after OnStart, this list still holds the
    /// old object.
    /// </summary>
    private List<ItemViewModel> 已装备列表 = new List<ItemViewModel>();

    //武器
    public ItemViewModel 武器 { get; set; } = new ItemViewModel
    {
        名字 = "无",
        等级 = 0,
        颜色 = Color.white,
        分类 = ItemEquipmentType.武器
    };
    
    //项链
    public ItemViewModel 项链 { get; set; } = new ItemViewModel
    {
        名字 = "无",
        等级 = 0,
        颜色 = Color.white,
        分类 = ItemEquipmentType.项链
    };

    //头盔
    public ItemViewModel 头盔 { get; set; } = new ItemViewModel
    {
        名字 = "无",
        等级 = 0,
        颜色 = Color.white,
        分类 = ItemEquipmentType.头盔
    };

    //护甲
    public ItemViewModel 护甲 { get; set; } = new ItemViewModel
    {
        名字 = "无",
        等级 = 0,
        颜色 = Color.white,
        分类 = ItemEquipmentType.护甲
    };

    //护肩
    public ItemViewModel 护肩 { get; set; } = new ItemViewModel
    {
        名字 = "无",
        等级 = 0,
        颜色 = Color.white,
        分类 = ItemEquipmentType.护肩
    };

    //护手
    public ItemViewModel 护手 { get; set; } = new ItemViewModel
    {
        名字 = "无",
        等级 = 0,
        颜色 = Color.white,
        分类 = ItemEquipmentType.护手
    };

    //戒指
    public ItemViewModel 戒指 { get; set; } = new ItemViewModel
    {
        名字 = "无",
        等级 = 0,
        颜色 = Color.white,
        分类 = ItemEquipmentType.戒指
    };

    //腰带
    public ItemViewModel 腰带 { get; set; } = new ItemViewModel
    {
        名字 = "无",
        等级 = 0,
        颜色 = Color.white,
        分类 = ItemEquipmentType.腰带
    };
    
    //护腿
    public ItemViewModel 护腿 { get; set; } = new ItemViewModel
    {
        名字 = "无",
        等级 = 0,
        颜色 = Color.white,
        分类 = ItemEquipmentType.护腿
    };
    
    //鞋子
    public ItemViewModel 鞋子 { get; set; } = new ItemViewModel
    {
        名字 = "无",
        等级 = 0,
        颜色 = Color.white,
        分类 = ItemEquipmentType.鞋子
    };

    /// <summary>
    /// LevelIndex, QualityIndex and PartIndex share one pattern. Each new value triggers a fresh
    /// server query, but only when the value really differs.
    /// </summary>
    public int LevelIndex
    {
        get => _levelIndex;
        set
        {
            // This has to be computed before SetProperty, because afterwards the field already
            // equals value. For example, setting 0 when the index is already 0 sends no request.
            bool changed = value != _levelIndex;
            SetProperty(ref _levelIndex, value);
            if(changed)
            {
                查询数据();
            }
        }
    }

    public int QualityIndex
    {
        get => _qualityIndex;
        set
        {
            bool changed = value != _qualityIndex;
            SetProperty(ref _qualityIndex, value);
            if(changed)
            {
                查询数据();
            }
        }
    }

    public int PartIndex
    {
        get => _partIndex;
        set
        {
            bool changed = value != _partIndex;
            SetProperty(ref _partIndex, value);
            if(changed)
            {
                查询数据();
            }
        }
    }

    /// <summary>
    /// Entry 0 of each options array is the "all" label. Only the selected index, not the text,
    /// reaches the server through 查询数据. For example, PartIndex 1 is the 武器 entry and is sent as
    /// byte 1.
    /// </summary>
    public string[] LevelOptions
    {
        get => _levelOptions;
        set => SetProperty(ref _levelOptions, value);

    }

    public string[] QualityOptions
    {
        get => _qualityOptions;
        set => SetProperty(ref _qualityOptions, value);

    }

    public string[] PartOptions
    {
        get => _partOptions;
        set => SetProperty(ref _partOptions, value);

    }

    /// <summary>
    /// IsLock is sent as the fourth query value and is flipped by 仓库按钮. Unlike the filter indices,
    /// its setter does not query by itself.
    /// </summary>
    public bool IsLock { get => _isLock; set => SetProperty(ref _isLock, value); }
    public int 总页数 { get => _总页数; set => SetProperty(ref _总页数, value); }
    public int 当前页 { get => _当前页; set => SetProperty(ref _当前页, value); }
    public ICommand 上一页按钮 { get => _上一页按钮; set => SetProperty(ref _上一页按钮, value); }
    public ICommand 下一页按钮 { get => _下一页按钮; set => SetProperty(ref _下一页按钮, value); }
    public ICommand 仓库按钮 { get => _仓库按钮; set => SetProperty(ref _仓库按钮, value); }
    public ICommand 一键出售白色按钮 { get => _一键出售白色按钮; set => SetProperty(ref _一键出售白色按钮, value); }
    public ICommand 一键出售绿色按钮 { get => _一键出售绿色按钮; set => SetProperty(ref _一键出售绿色按钮, value); }
    public ICommand 一键出售蓝色按钮 { get => _一键出售蓝色按钮; set => SetProperty(ref _一键出售蓝色按钮, value); }
    public ICommand 一键出售红色按钮 { get => _一键出售红色按钮; set => SetProperty(ref _一键出售红色按钮, value); }

    /// <summary>
    /// Each handler registered here must be removed with the same method group in OnDisable, so the
    /// two lists must stay in step.
    /// </summary>
    void OnEnable()
    {
        NetworkFactory.AddSubEventListener((SubEventCode)SubEventCode_Hongang.Item_Equipment_Inactive_Result, On洪荒_装备_未装备列表);
        NetworkFactory.AddSubEventListener((SubEventCode)SubEventCode_Hongang.Item_Equipment_Active_Result, On洪荒_装备_已装备列表);
        NetworkFactory.AddSubEventListener((SubEventCode)SubEventCode_Hongang.Item_Equipment_Inactive_Delete_Result, On洪荒_装备_删除_未激活);
        NetworkFactory.AddSubEventListener((SubEventCode)SubEventCode_Hongang.Item_Equipment_Active_Delete_Result, On洪荒_装备_删除_已激活);
        NetworkFactory.AddSubEventListener((SubEventCode)SubEventCode_Hongang.Item_Equipment_Active_Add_Result, On洪荒_装备_添加_已激活);
        NetworkFactory.AddSubEventListener((SubEventCode)SubEventCode_Hongang.Item_Equipment_Inactive_Add_Result, On洪荒_装备_添加_未激活);
        NetworkFactory.AddSubEventListener((SubEventCode)SubEventCode_Hongang.Item_Equipment_Onekey_Result, On洪荒_装备_一键出售完成);
    }

    void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener((SubEventCode)SubEventCode_Hongang.Item_Equipment_Inactive_Result, On洪荒_装备_未装备列表);
        NetworkFactory.RemoveSubEventListener((SubEventCode)SubEventCode_Hongang.Item_Equipment_Active_Result, On洪荒_装备_已装备列表);
        NetworkFactory.RemoveSubEventListener((SubEventCode)SubEventCode_Hongang.Item_Equipment_Inactive_Delete_Result, On洪荒_装备_删除_未激活);
        NetworkFactory.RemoveSubEventListener((SubEventCode)SubEventCode_Hongang.Item_Equipment_Active_Delete_Result, On洪荒_装备_删除_已激活);
        NetworkFactory.RemoveSubEventListener((SubEventCode)SubEventCode_Hongang.Item_Equipment_Active_Add_Result, On洪荒_装备_添加_已激活);
        NetworkFactory.RemoveSubEventListener((SubEventCode)SubEventCode_Hongang.Item_Equipment_Inactive_Add_Result, On洪荒_装备_添加_未激活);
        NetworkFactory.RemoveSubEventListener((SubEventCode)SubEventCode_Hongang.Item_Equipment_Onekey_Result, On洪荒_装备_一键出售完成);
    }

    /// <summary>
    /// Resetting to page 1 makes the follow-up query request the first page after a sale. The reply
    /// then overwrites both counters.
    /// </summary>
    void On洪荒_装备_一键出售完成(EventData response)
    {
        this.当前页 = 1;
        this.总页数 = 1;

        查询数据();
    }

    /// <summary>
    /// 装备_添加_未激活
    /// </summary>
    /// <param name="response"></param>
    void On洪荒_装备_添加_未激活(EventData response)
    {
        // The id is read only for the log. Update parses the same parameters again.
        GameUtils.TryReadDic(response.Parameters, (byte)DicReadCode_Hongang.ObjectId, out ObjectId key);
        Debug.LogFormat("On洪荒_装备_添加_未激活{0}", key);

        var item = new ItemViewModel();
        item.Update(response.Parameters.ToDic());
        // The item is appended without checking the current filter or page. It stays until the
        // next list reply clears ItemList.
        ItemList.Add(item);
    }

    /// <summary>
    /// 装备_添加_已激活
    /// </summary>
    /// <param name="response"></param>
    void On洪荒_装备_添加_已激活(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, (byte)DicReadCode_Hongang.Equipment_Type, out ItemEquipmentType type);
        Debug.LogFormat("On洪荒_装备_添加_已激活{0}", type);

        // The slot is matched by equipment type. If no slot has that type, the event is ignored.
        // Update also rewrites 分类 from the payload.
        var item = 已装备列表.FirstOrDefault(p => p.分类 == type);
        if (item != null)
        {
            item.Update(response.Parameters.ToDic());
        }
    }

    /// <summary>
    /// 装备_删除_未激活
    /// </summary>
    /// <param name="response"></param>
    void On洪荒_装备_删除_未激活(EventData response)
    {
        // The deleted item's id is read from the Items key of the parameters, not from the
        // ObjectId key.
        GameUtils.TryReadDic(response.Parameters, (byte)DicReadCode_Hongang.Items, out ObjectId id);
        Debug.LogFormat("On洪荒_装备_删除_未激活{0}", id);

        // If no item has this id, nothing happens.
        var remove = ItemList.FirstOrDefault(p => p.Id == id);
        if (remove != null)
        {
            ItemList.Remove(remove);
        }
    }

    /// <summary>
    /// 装备_删除_已激活
    /// </summary>
    /// <param name="response"></param>
    void On洪荒_装备_删除_已激活(EventData response)
    {
        GameUtils.TryReadDic(response.Parameters, (byte)DicReadCode_Hongang.Items, out ObjectId id);
        Debug.LogFormat("On洪荒_装备_删除_已激活{0}", id);

        var remove = 已装备列表.FirstOrDefault(p => p.Id == id);
        if (remove != null)
        {
            // The slot is cleared instead of removed, so it stays in 已装备列表. Reset keeps 分类, so
            // later add events can still find it by type.
            remove.Reset();
        }
    }

    protected override void OnStart()
    {
        已装备列表.Add(武器);
        已装备列表.Add(项链);
        已装备列表.Add(头盔);
        已装备列表.Add(护甲);
        已装备列表.Add(护肩);
        已装备列表.Add(护手);
        已装备列表.Add(戒指);
        已装备列表.Add(腰带);
        已装备列表.Add(护腿);
        已装备列表.Add(鞋子);

        // The fields already default to 0, so the change check in these setters sends no query
        // here. The first query comes from OnShowStart.
        LevelIndex = 0;
        QualityIndex = 0;
        PartIndex = 0;
        // There are 12 level entries, 5 quality entries and 11 part entries, and each index range
        // follows these lengths.
        LevelOptions = new string[] { "筛选等级--全部--", "10级", "20级", "30级", "40级", "50级", "60级", "70级", "80级", "90级", "100级", "110级" };
        QualityOptions = new string[] { "筛选品质--全部--", QualityTypeCode.白.ToString(), QualityTypeCode.绿.ToString(), QualityTypeCode.蓝.ToString(), QualityTypeCode.红.ToString() };
        PartOptions = new string[] { "筛选部位--全部--", ItemEquipmentType.武器.ToString(), ItemEquipmentType.项链.ToString(), ItemEquipmentType.头盔.ToString(), ItemEquipmentType.护甲.ToString(), ItemEquipmentType.护肩.ToString(), ItemEquipmentType.护手.ToString(), ItemEquipmentType.戒指.ToString(), ItemEquipmentType.腰带.ToString(), ItemEquipmentType.护腿.ToString(), ItemEquipmentType.鞋子.ToString() };

        总页数 = 1;
        当前页 = 1;
        // The commands exist only after OnStart, so any binding read earlier sees null.
        上一页按钮 = new DelegateCommand(点击上一页);
        下一页按钮 = new DelegateCommand(点击下一页);
        仓库按钮 = new DelegateCommand(点击仓库按钮);
        一键出售白色按钮 = new DelegateCommand(点击一键出售白色按钮);
        一键出售绿色按钮 = new DelegateCommand(点击一键出售绿色按钮);
        一键出售蓝色按钮 = new DelegateCommand(点击一键出售蓝色按钮);
        一键出售红色按钮 = new DelegateCommand(点击一键出售红色按钮);
    }

    void 点击一键出售白色按钮()
    {
        // This only sends the quality as a byte. The list reloads when
        // Item_Equipment_Onekey_Result arrives, through On洪荒_装备_一键出售完成.
        NetworkFactory.SendOperationEvent((OperationEventCode)OperationEventCode_Hongang.Item_Equipment_Onekey, new object[] { (byte)QualityTypeCode.白 });
    }

    void 点击一键出售绿色按钮()
    {
        NetworkFactory.SendOperationEvent((OperationEventCode)OperationEventCode_Hongang.Item_Equipment_Onekey, new object[] { (byte)QualityTypeCode.绿 });
    }

    void 点击一键出售蓝色按钮()
    {
        NetworkFactory.SendOperationEvent((OperationEventCode)OperationEventCode_Hongang.Item_Equipment_Onekey, new object[] { (byte)QualityTypeCode.蓝 });
    }

    void 点击一键出售红色按钮()
    {
        NetworkFactory.SendOperationEvent((OperationEventCode)OperationEventCode_Hongang.Item_Equipment_Onekey, new object[] { (byte)QualityTypeCode.红 });
    }

    private void 点击仓库按钮()
    {
        // Switching views goes back to page 1, because the old page number may not exist in the
        // other view.
        IsLock = !IsLock;
        this.总页数 = 1;
        this.当前页 = 1;

        查询数据();
    }

    private void 点击下一页()
    {
        // For example, with 当前页 3 and 总页数 3 the user sees a message and no request is sent. With
        // 当前页 2 the page becomes 3 and page 3 is queried.
        if (当前页 >= 总页数)
        {
            冒泡消息视图.ShowMessage("后面没有数据了");
            return;
        }

        // The page is advanced locally so the query carries it. The list reply then sets 当前页 to
        // the server's value.
        当前页++;

        查询数据();
    }

    private void 点击上一页()
    {
        // On page 1 the request is refused. Otherwise it mirrors 点击下一页 and steps down one page.
        if (当前页 <= 1)
        {
            冒泡消息视图.ShowMessage("前面没有数据了");
            return;
        }

        当前页--;

        查询数据();
    }

    void On洪荒_装备_已装备列表(EventData response)
    {
        // Every slot is reset first, so a type missing from the reply shows as empty ("无") instead
        // of keeping stale data.
        foreach (var item in 已装备列表)
        {
            item.Reset();
        }

        if (GameUtils.TryReadDic(response.Parameters, (byte)DicReadCode_Hongang.Items, out IList items))
        {
            // Each element is cast to Dictionary<byte, object>. An element of another type throws
            // InvalidCastException.
            foreach (Dictionary<byte, object> param in items)
            {
                GameUtils.TryReadDic(param, (byte)DicReadCode_Hongang.Equipment_Type, out ItemEquipmentType type);
                var item = 已装备列表.FirstOrDefault(p => p.分类 == type);
                if (item != null)
                {
                    item.Update(param);
                }
            }
        }
        // Runs even when no item list was read; the count is then left blank.
        Debug.LogFormat("On洪荒_装备_已装备列表:" + items?.Count);
    }

    void On洪荒_装备_未装备列表(EventData response)
    {
        // The list is cleared before reading, so a reply without an Items entry leaves the list
        // empty.
        ItemList.Clear();

        if (GameUtils.TryReadDic(response.Parameters, (byte)DicReadCode_Hongang.Items, out IList items))
        {
            foreach (Dictionary<byte, object> param in items)
            {
                GameUtils.TryReadDic(param, (byte)DicReadCode_Hongang.ObjectId, out ObjectId id);
                GameUtils.TryReadDic(param, (byte)DicReadCode_Hongang.IsLock, out bool isLock);
                GameUtils.TryReadDic(param, (byte)DicReadCode_Hongang.Equipment_Type, out ItemEquipmentType type);

                var item = new ItemViewModel();
                item.Update(param);
                ItemList.Add(item);
            }
        }

        // The page counters always come from the reply. This overrides the local changes made by
        // the paging buttons and the reset-to-1 paths.
        GameUtils.TryReadDic(response.Parameters, (byte)DicReadCode_Hongang.Page, out int page);
        GameUtils.TryReadDic(response.Parameters, (byte)DicReadCode_Hongang.TotalPage, out int totalPage);
        this.当前页 = page;
        this.总页数 = totalPage;
    }

    public override void OnShowStart()
    {
        // The equipped-slot request carries no arguments. Its reply is handled by On洪荒_装备_已装备列表,
        // and 查询数据 then loads the unequipped page.
        NetworkFactory.SendOperationEvent((OperationEventCode)OperationEventCode_Hongang.Item_Equipment_Active_Get, new object[] { });
        查询数据();
    }

    void 查询数据()
    {
        Debug.LogFormat("查询数据:{0},{1},{2},{3},{4}", LevelIndex, QualityIndex, PartIndex, IsLock, 当前页);
        // The values are sent in this order: level, quality and part indices cast to byte, then
        // the IsLock bool, then the page as int. Casting to byte keeps only the low 8 bits of each
        // index.
        NetworkFactory.SendOperationEvent((OperationEventCode)OperationEventCode_Hongang.Item_Equipment_Inactive_Get, new object[] { (byte)LevelIndex, (byte)QualityIndex, (byte)PartIndex, IsLock, 当前页 });
    }

    /// <summary>
    /// A bindable row or slot entry. Each instance owns its own command that sends its Id to the
    /// server.
    /// </summary>
    public class ItemViewModel : BindableObject
    {
        /// <summary>
        /// A plain field, not a bindable property. ObjectId.Empty marks an empty slot, which 点击按钮
        /// checks.
        /// </summary>
        public ObjectId Id;
        private Color _颜色;
        private ItemEquipmentType _分类;
        private string _名字;
        private int _等级;
        private int _拥有数量;
        private int _升级需要数量;
        private QualityTypeCode _品质;
        private ICommand _按钮;

        public ItemViewModel()
        {
            按钮 = new DelegateCommand(点击按钮);
        }

        /// <summary>
        /// Reset restores the empty-slot look but leaves 分类, 拥有数量, 升级需要数量 and the command as they
        /// are.
        /// </summary>
        public void Reset()
        {
            Id = ObjectId.Empty;
            名字 = "无";
            等级 = 0;
            颜色 = Color.white;
            品质 = QualityTypeCode.白;
        }

        /// <summary>
        /// Update overwrites Id, name, quality, level and type from the dictionary. It also derives
        /// 颜色 from the quality through GameUtils.ToQualityColor, so the colour always follows the
        /// quality that was read.
        /// </summary>
        public void Update(Dictionary<byte, object> dic)
        {
            GameUtils.TryReadDic(dic, (byte)DicReadCode_Hongang.ObjectId, out ObjectId id);
            GameUtils.TryReadDic(dic, (byte)DicReadCode_Hongang.Name, out string name);
            GameUtils.TryReadDic(dic, (byte)DicReadCode_Hongang.Equipment_Type, out ItemEquipmentType type);
            GameUtils.TryReadDic(dic, (byte)DicReadCode_Hongang.Level, out int itemLevel);
            GameUtils.TryReadDic(dic, (byte)DicReadCode_Hongang.Quality, out QualityTypeCode quality);

            Id = id;
            名字 = name;
            品质 = quality;
            等级 = itemLevel;
            颜色 = GameUtils.ToQualityColor(quality);
            分类 = type;
        }

        void 点击按钮()
        {
            // An empty slot shows a hint and sends nothing. Any other entry sends its Id with
            // Item_Equipment_Inactive_Active.
            if (Id == ObjectId.Empty)
            {
                小提示视图.ShowMessage("该部位还未装备");
                return;
            }
            NetworkFactory.SendOperationEvent((OperationEventCode)OperationEventCode_Hongang.Item_Equipment_Inactive_Active, new object[] { Id });
        }

        public Color 颜色 { get => _颜色; set => SetProperty(ref _颜色, value); }
        public ItemEquipmentType 分类 { get => _分类; set => SetProperty(ref _分类, value); }
        public string 名字 { get => _名字; set => SetProperty(ref _名字, value); }
        public int 等级 { get => _等级; set => SetProperty(ref _等级, value); }
        public int 拥有数量 { get => _拥有数量; set => SetProperty(ref _拥有数量, value); }
        public int 升级需要数量 { get => _升级需要数量; set => SetProperty(ref _升级需要数量, value); }
        public QualityTypeCode 品质 { get => _品质; set => SetProperty(ref _品质, value); }
        public ICommand 按钮 { get => _按钮; set => SetProperty(ref _按钮, value); }
    }
}
