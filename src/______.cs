/*
 * Character screen that requests the player's own info and attribute list when shown. It fills
 * bindable properties from three server sub-events: character info, the attribute list and
 * currency updates. Handlers are registered in OnEnable and removed in OnDisable, so updates
 * arrive only while the component is enabled. A rename flow uses three commands created in
 * OnStart: one opens the rename panel, one closes it, and one sends the typed 新名字 to the server.
 * Each incoming event overwrites the matching properties instead of merging.
 */
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;

public class 人物界面视图 : BaseViewModel<人物界面视图>
{
    ObservableList<GainItemViewModel> _人物属性列表 = new ObservableList<GainItemViewModel>();
    /// <summary>
    /// The setter assigns directly without SetProperty, so replacing the whole list raises no
    /// change notification.
    /// </summary>
    public ObservableList<GainItemViewModel> 人物属性列表
    {
        get => _人物属性列表;
        set => _人物属性列表 = value;
    }

    private ICommand _改名按钮;
    private ICommand _关闭改名按钮;
    private ICommand _确认改名按钮;
    private string _新名字;
    private bool _显示改名界面;
    private long _银币;
    private long _元宝;
    private string _角色名;
   
   
    
    private int _等级;
    private long _经验;
    private long _经验上限;
    
    
    private void OnEnable()
    {
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_人物信息, 
            On洪荒_人物信息);
        NetworkFactory.AddSubEventListener(SubEventCode.洪荒_人物属性, 
            On洪荒_人物属性);
        NetworkFactory.AddSubEventListener(SubEventCode.货币_更新, On货币_更新);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_人物信息, 
            On洪荒_人物信息);
        NetworkFactory.RemoveSubEventListener(SubEventCode.洪荒_人物属性, 
            On洪荒_人物属性);
        NetworkFactory.RemoveSubEventListener(SubEventCode.货币_更新, On货币_更新);
    }
    
    
    protected override void OnStart()
    {
        // The commands are created here, so the command properties are null until OnStart has run.
        显示改名界面 = false;

        改名按钮 = new DelegateCommand(点击改名按钮);
        关闭改名按钮 = new DelegateCommand(点击关闭改名按钮);
        确认改名按钮 = new DelegateCommand(点击确认改名按钮);
    }

    private void 点击确认改名按钮()
    {
        // Sends the current 新名字 as it stands; the panel is not closed here.
        NetworkFactory.SendOperationEvent(OperationEventCode.改名, 新名字);
    }

    private void 点击关闭改名按钮()
    {
        显示改名界面 = false;
    }

    private void 点击改名按钮()
    {
        显示改名界面 = true;
    }

    public ICommand 改名按钮
    {
        get => _改名按钮;
        set => SetProperty(ref _改名按钮, value);
    }

    public ICommand 关闭改名按钮
    {
        get => _关闭改名按钮;
        set => SetProperty(ref _关闭改名按钮, value);
    }

    public ICommand 确认改名按钮
    {
        get => _确认改名按钮;
        set => SetProperty(ref _确认改名按钮, value);
    }

    public string 新名字
    {
        get => _新名字;
        set => SetProperty(ref _新名字, value);
    }

    public bool 显示改名界面
    {
        get => _显示改名界面;
        set => SetProperty(ref _显示改名界面, value);
    }

    private void On货币_更新(EventData response)
    {
        // Key 1 carries 银币 and key 3 carries 元宝. The results are unchecked, so both properties are
        // overwritten even when a key is missing.
        GameUtils.TryReadDic(response.Parameters, 1, out long coins);
        GameUtils.TryReadDic(response.Parameters, 3, out long goldCoins);
        银币 = coins;
        元宝 = goldCoins;
    }

    private void On洪荒_人物属性(EventData response)
    {
        // Cleared first, so a reply without key 1 leaves the attribute list empty.
        人物属性列表.Clear();
        if (GameUtils.TryReadDic(response.Parameters, 1, out IList list))
        {
            foreach (Dictionary<byte, object> dic in list)
            {
                GameUtils.TryReadDic(dic, 1, out string name);
                // The value is read as a string and displayed exactly as sent.
                GameUtils.TryReadDic(dic, 2, out string value);
                人物属性列表.Add(new GainItemViewModel()
                {
                    Name = name,
                    GainValue = value
                });
                Debug.Log("添加人物属性:" + name);
            }
        }
    }
    private void On洪荒_人物信息(EventData response)
    {
        Debug.LogFormat("On洪荒_人物信息");

        // Keys 3, 5, 6 and 7 are read from the top level of Parameters, not from a nested list.
        // None of the results is checked before the properties are overwritten.
        GameUtils.TryReadDic(response.Parameters, 3, out string nickName);

        GameUtils.TryReadDic(response.Parameters, 5, out int level);

        GameUtils.TryReadDic(response.Parameters, 6, out long exp);

        GameUtils.TryReadDic(response.Parameters, 7, out long expLimit);


        角色名 = nickName;
        等级 = level;
        经验 = exp;
        经验上限 = expLimit;
    }

    public long 银币
    {
        get => _银币;
        set => SetProperty(ref _银币, value);
    }

    public long 元宝
    {
        get => _元宝;
        set => SetProperty(ref _元宝, value);
    }

    public string 角色名
    {
        get => _角色名;
        set => SetProperty(ref _角色名, value);
    }

   

    public int 等级
    {
        get => _等级;
        set => SetProperty(ref _等级, value);
    }

    public long 经验
    {
        get => _经验;
        set => SetProperty(ref _经验, value);
    }

    public long 经验上限
    {
        get => _经验上限;
        set => SetProperty(ref _经验上限, value);
    }

    public override void OnShowStart()
    {
        UnityEngine.Debug.LogFormat("人物界面on show start");
        // These are two separate requests, and each reply is handled by its own sub-event handler.
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_获取自己的信息);
        NetworkFactory.SendOperationEvent(OperationEventCode.洪荒_获取人物属性);
    }

    /// <summary>
    /// One attribute row in 人物属性列表, holding a name and a display value.
    /// </summary>
    public class GainItemViewModel : BindableObject
    {
        private string _name;
        private string _gainValue;

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public string GainValue
        {
            get => _gainValue;
            set => SetProperty(ref _gainValue, value);
        }
    }
}
