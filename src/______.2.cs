/*
 * Shows transient bubble messages. Server prompt events and direct calls to ShowMessage add a
 * MessageViewModel to the list on the singleton Instance, then show the UI view registered under
 * category 功能页面 and name 冒泡消息. Remove takes a message back out of that same list. Both static
 * methods work through Instance. OnShowStart fills the header properties with fixed values.
 */
using System.Linq;
using Doozy.Runtime.UIManager.Containers.Internal;
using Doozy.Runtime.UIManager.Containers;
using ExitGames.Client.Photon;
using Hope.Common.Code;
using Peppermint.DataBinding;
using UnityEngine;

public class 冒泡消息视图 : BaseViewModel<冒泡消息视图>
{
    public ObservableList<MessageViewModel> ItemViewModel { get; set; } = new ObservableList<MessageViewModel>();

    public class MessageViewModel : BindableObject
    {
        public string Content { get; }

        public MessageViewModel(string content)
        {
            Content = content;
        }
    }

    private string _角色名;
    
    private int _等级;
    private long _经验;
    private long _经验上限;
    private int _元宝;

    private void OnEnable()
    {
        NetworkFactory.AddEventListener(EventCode.提示操作, OnOpenMessagePop);
    }

    private void OnDisable()
    {
        NetworkFactory.RemoveEventListener(EventCode.提示操作, OnOpenMessagePop);
    }

    private void OnOpenMessagePop(EventData eventData)
    {
        // Parameter 1 must be a string or the cast throws.
        ShowMessage((string) eventData.Parameters[1]);
    }

    /// <summary>
    /// Expects the instance ShowMessage created; nothing else in this class removes entries.
    /// </summary>
    public static void Remove(MessageViewModel vm)
    {
        Instance.ItemViewModel.Remove(vm);
    }

    /// <summary>
    /// The string goes through string.Format only when arguments are given, so server text with a
    /// literal brace is shown as it is.
    /// </summary>
    public static void ShowMessage(string str, params object[] args)
    {
        Debug.LogFormat("show message a1");
        // For example, ShowMessage("获得{0}", 5) yields "获得5".
        str = args.Length == 0 ? str : string.Format(str, args);
        var vm = new MessageViewModel(str);
        // The message is added before the view lookup, so it stays in the list even when the view
        // is missing.
        Instance.ItemViewModel.Add(vm);

        // Searches Doozy's container database by category and name and uses the first match.
        var view = UIContainerComponent<UIView>.database.FirstOrDefault(p =>
                       p.Id.Category == "功能页面" && p.Id.Name == "冒泡消息");
        
        if (view == null)
        {
            Debug.LogErrorFormat("冒泡消息页面丢失:{0}",str);
            return;
        }
        
        Debug.LogFormat("show message a2");
        view.InstantShow();
        
    }
    private void OnSignal(Doozy.Runtime.Signals.Signal signal)
    {
        Debug.LogFormat("OnSignal here");
    }
    protected override void OnStart()
    {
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

    public int 元宝
    {
        get => _元宝;
        set => SetProperty(ref _元宝, value);
    }

    public override void OnShowStart()
    {
        UnityEngine.Debug.LogFormat("OnShowStart 开始更新游戏登录视图的数据");
        

        // Fixed sample values are assigned here, not server data.
        角色名="张三";
        等级=199;
        经验=999;
        经验上限=99999;
        元宝=99999;
    }

   
}
