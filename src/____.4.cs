/*
 * Holds the bindable state of a battle screen. While enabled, it copies each
 * HonghuangAreaBattleActivation reply into properties and keeps MasterId. The sign-in,
 * advertisement, start and stop commands, built in OnStart, each send an operation carrying that
 * MasterId. OnBattleStart clears the red, blue and message lists and, if the home view is visible,
 * requests area data with id zero. AddMessage appends a line and then scrolls the message view to
 * the bottom once layout has updated.
 */
using System.Collections;
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIElements.Extensions;
using Hope.Common.Code;
using Hope.Common.Meta;
using Hope.Common.Model;
using Peppermint.DataBinding;
using Peppermint.DataBinding.Extensions;
using UnityEngine;
using UnityEngine.UI;

public class 战斗视图 : BaseViewModel<战斗视图> {
    public ObservableList<BattleItemViewModel> RedList { get; set; } = new ObservableList<BattleItemViewModel>();
    public ObservableList<BattleItemViewModel> BlueList { get; set; } = new ObservableList<BattleItemViewModel>();
    public ObservableList<MessageItemViewModel> MessageList { get; set; } = new ObservableList<MessageItemViewModel>();
    public short 模拟战斗ID;
    [SerializeField]
    private ScrollRect messageScrollView; // 引用滚动视图组件
    /// <summary>
    /// Set from the activation reply's Id; the sign-in, advertisement, start and stop operations
    /// send it back, so they use the latest reply.
    /// </summary>
    public short MasterId;
    public ScrollRect MessageScrollView {
        get => messageScrollView;
        set => messageScrollView = value;
    }
    private string _怪物名字;
    private bool _挑战;
    private string _副本名字;
    private int _怪物等级;
    private bool _连续战斗中;

    /// <summary>
    /// One unit row. HpBar is stored as given and is not worked out from Hp and HpMax in this
    /// class.
    /// </summary>
    public class BattleItemViewModel : BindableObject {
        public BattleUnitId Id;
        private string _unitName;
        private int _level;
        private int _hpMax;
        private int _hp;
        private float _hpBar;

        public string UnitName {
            get => _unitName;
            set => SetProperty(ref _unitName, value);
        }

        public int Level {
            get => _level;
            set => SetProperty(ref _level, value);
        }

        public int HpMax {
            get => _hpMax;
            set => SetProperty(ref _hpMax, value);
        }

        public int Hp {
            get => _hp;
            set => SetProperty(ref _hp, value);
        }

        public float HpBar {
            get => _hpBar;
            set => SetProperty(ref _hpBar, value);
        }

    }

    public class MessageItemViewModel : BindableObject {
        private string _message;

        public string Message {
            get => _message;
            set => this.SetProperty(ref this._message, value);
        }
    }

    private void OnEnable() {
        NetworkFactory.AddSubEventListener(SubEventCode.HonghuangAreaBattleActivation, On洪荒_战斗准备);
    }

    private void OnDisable() {
        NetworkFactory.RemoveSubEventListener(SubEventCode.HonghuangAreaBattleActivation, On洪荒_战斗准备);
    }

    void On洪荒_战斗准备(ExitGames.Client.Photon.EventData response) {
        
        // The read results are discarded, so every property below is overwritten on each reply,
        // whether or not its key was present.
        _ = response.Parameters.TryReadDic((byte)ParameterCode.Id, out short master);
        _ = response.Parameters.TryReadDic((byte)ParameterCode.Monster, out string monsterName);
        _ = response.Parameters.TryReadDic((byte)ParameterCode.EventId, out string eventId);
        
        _ = response.Parameters.TryReadDic((byte)ParameterCode.Level, out int monsterLevel);
        // The Result flag feeds 连续战斗中.
        _ = response.Parameters.TryReadDic((byte)ParameterCode.Result, out bool result);
        
        // The Type parameter is read as a bool and drives 挑战.
        _ = response.Parameters.TryReadDic((byte)ParameterCode.Type, out bool type);

        this.挑战 = type;
        this.MasterId = master;
        this.怪物名字 = monsterName;
        this.怪物等级 = monsterLevel;
        // The EventId string is shown as 副本名字.
        this.副本名字 = eventId;
        this.连续战斗中 = result;
        Debug.LogFormat("MasterIdMasterIdMasterIdMasterIdMasterId="+this.MasterId);
    }

    void OnSignal(Signal signal) {
        Debug.LogFormat("OnSignal here");
    }

    private void On关闭按钮() {
    }

    private void 点击签到按钮() {
        NetworkFactory.SendOperationEvent(OperationEventCode.HonghuangAreaBattleSign, MasterId);
    }

    private void 点击广告按钮() {
        NetworkFactory.SendOperationEvent(OperationEventCode.HonghuangAreaBattleAdvertisement, MasterId);
    }

    public string 怪物名字 { 
        get => _怪物名字;
        set => this.SetProperty(ref _怪物名字, value);
    }

    public bool 挑战 {
        get => _挑战;
        set => this.SetProperty(ref _挑战, value);
    }

    public string 副本名字 {
        get => _副本名字;
        set => this.SetProperty(ref _副本名字, value);
    }

    public int 怪物等级 {
        get => _怪物等级;
        set => this.SetProperty(ref _怪物等级, value);
    }

    public bool 连续战斗中 {
        get => _连续战斗中;
        set => this.SetProperty(ref _连续战斗中, value);
    }

    private void 点击停止战斗按钮() {
        NetworkFactory.SendOperationEvent(
            OperationEventCode.HonghuangAreaBattleStop, MasterId);
    }

    private void 点击开始战斗按钮() {
        NetworkFactory.SendOperationEvent(
            OperationEventCode.HonghuangAreaBattleStart, MasterId);
    }

    private ICommand _广告按钮;
    private ICommand _签到按钮;
    private ICommand _开始战斗按钮;
    private ICommand _停止战斗按钮;

    public ICommand 广告按钮 {
        get => _广告按钮;
        set => this.SetProperty(ref this._广告按钮, value);
    }

    public ICommand 签到按钮 {
        get => _签到按钮;
        set => this.SetProperty(ref this._签到按钮, value);
    }

    public ICommand 开始战斗按钮 {
        get => _开始战斗按钮;
        set => this.SetProperty(ref this._开始战斗按钮, value);
    }

    public ICommand 停止战斗按钮 {
        get => _停止战斗按钮;
        set => this.SetProperty(ref this._停止战斗按钮, value);
    }

    /// <summary>
    /// The commands exist only after OnStart runs; before that the bound button properties are
    /// null.
    /// </summary>
    protected override void OnStart() {
        开始战斗按钮 = new DelegateCommand(点击开始战斗按钮);
        停止战斗按钮 = new DelegateCommand(点击停止战斗按钮);
        广告按钮 = new DelegateCommand(点击广告按钮);
        签到按钮 = new DelegateCommand(点击签到按钮);
        关闭按钮 = new DelegateCommand(On关闭按钮);
    }
    public void OnBattleStart()
    {
        // Clears the lists through the Instance singleton rather than through this.
        Instance.RedList.Clear();
        Instance.BlueList.Clear();
        Instance.MessageList.Clear();
                

        // The area request is sent only while the home view's HomeView is visible.
        if (BaseViewModel<首页视图>.Instance.HomeView.isVisible)
        {
            // A zero id is sent here, not MasterId.
            short master = 0;
            NetworkFactory.SendOperationEvent(OperationEventCode.HonghuangAreaBattleArea,
                master);
        }
    }
    public void AddMessage(string message) {
        MessageList.Add(new MessageItemViewModel {
            Message = message
        });
        // Each call starts its own coroutine, so several messages in one frame each set the same
        // bottom position once layout is done.
        StartCoroutine(ScrollDown());
    }

    IEnumerator ScrollDown() {
        // 等待下一帧，确保布局已更新
        yield return new WaitForEndOfFrame();
        // 设置滚动位置到底部
        if (MessageScrollView != null) {
            MessageScrollView.verticalNormalizedPosition = 0; // 0为最底部
        }
    }
}
