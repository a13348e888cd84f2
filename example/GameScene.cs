// The start's scene: does in code what Unity's scene and inspector do for the game's scripts.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIManager;
using Doozy.Runtime.UIManager.Components;
using Doozy.Runtime.UIManager.Containers;
using Peppermint.DataBinding;
using UnityEngine;
using UnityEngine.UI;

public class GameScene
{
    /// <summary>
    /// The (Category, Name) each view is looked up by; a view without a lookup gets its class name less 视图.
    /// </summary>
    private static readonly Dictionary<string, string> Categories = new Dictionary<string, string>
    {
        { nameof(小提示视图), "功能页面" }, { nameof(提示框视图), "功能页面" }, { nameof(确认框视图), "功能页面" },
        { nameof(冒泡消息视图), "功能页面" }, { nameof(网络重连视图), "功能页面" }, { nameof(首页视图), "主页面" },
        { nameof(道具详情视图), "详情页" }, { nameof(装备详情视图), "详情页" }, { nameof(技能详情视图), "详情页" },
        { nameof(法宝详情视图), "详情页" }, { nameof(阵法详情视图), "详情页" }, { nameof(种族详情视图), "详情页" },
        { nameof(神魂详情视图), "详情页" }, { nameof(商店详情视图), "详情页" },
    };

    public readonly Dictionary<string, MonoBehaviour> ViewModels = new Dictionary<string, MonoBehaviour>();
    public readonly Dictionary<string, UIView> Views = new Dictionary<string, UIView>();
    public readonly Dictionary<string, GameObject> Buttons = new Dictionary<string, GameObject>();
    public BattleManager BattleManager;
    public ChannelSelector ChannelSelector;
    private readonly Dictionary<object, GameObject> _bubbleRows = new Dictionary<object, GameObject>();

    /// <summary>
    /// The scene as the game starts it: built, its first frame run (every Start), then the login screen shown.
    /// </summary>
    public static GameScene Start()
    {
        var scene = Build();
        Host.RunFrame(0);
        scene.Views[nameof(游戏登录视图)].Show();
        return scene;
    }

    public static GameScene Build()
    {
        var scene = new GameScene();
        var gameManager = new GameObject("GameManager").AddComponent<GameManager>();
        gameManager.白色颜色 = Color.white;
        gameManager.绿色颜色 = Html(GameManager.颜色_0转);
        gameManager.蓝色颜色 = Html(GameManager.颜色_2转);
        gameManager.红色颜色 = Color.red;
        new GameObject("NetworkFactory").AddComponent<NetworkFactory>();
        new GameObject("JavaManager").AddComponent<JavaManager>();
        scene.BattleManager = new GameObject("BattleManager").AddComponent<BattleManager>();
        scene.BattleManager.红方名字颜色 = Color.red;
        scene.BattleManager.蓝方名字颜色 = Html("#3399ff");

        var viewModelTypes = typeof(GameManager).Assembly.GetTypes().Where(t => !t.IsAbstract && IsViewModel(t));
        foreach (var type in viewModelTypes.OrderBy(t => t.Name, StringComparer.Ordinal))
        {
            scene.AddView(type);
        }
        scene.Get<战斗视图>().MessageScrollView = scene.Views[nameof(战斗视图)].gameObject.AddComponent<ScrollRect>();
        scene.Get<冒泡消息视图>().ItemViewModel.CollectionChanged += scene.OnBubbleListChanged;

        scene.AddButton<读取配置>("读取配置").Id = 1;
        var badge = new GameObject("新活动");
        scene.AddButton<红点控制器>("红点控制器", b => b.RedItem = badge);
        var loader = scene.AddButton<GraphNodeLoader>("GraphNodeLoader");
        loader.分类 = "加载节点";
        loader.名字 = "首页";
        scene.AddButton<UIButton>("退出游戏按钮");
        Click(scene.Buttons["退出游戏按钮"]).Event.AddListener(() => Signal.Send("功能", "退出游戏"));

        scene.ChannelSelector = new GameObject("ChannelSelector").AddComponent<ChannelSelector>();
        scene.ChannelSelector.configs = Enum.GetNames(typeof(ChannelType))
            .Select(name => new ChannelSelector.Config { value = name, targets = new[] { new GameObject(name + "专属") } })
            .ToArray();
        return scene;
    }

    private static bool IsViewModel(Type type)
    {
        for (var t = type.BaseType; t != null; t = t.BaseType)
        {
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(BaseViewModel<>)) return true;
        }
        return false;
    }

    /// <summary>
    /// One object a screen: its UIView, then its view model, the show callback wired to OnShowStart, and the node
    /// graph's part: a "加载节点" signal of the view's name shows it.
    /// </summary>
    private void AddView(Type type)
    {
        var go = new GameObject(type.Name);
        var view = go.AddComponent<UIView>();
        var name = type.Name.EndsWith("视图") ? type.Name.Substring(0, type.Name.Length - 2) : type.Name;
        view.Id.Category = Categories.TryGetValue(type.Name, out var category) ? category : "页面";
        view.Id.Name = name;
        var viewModel = (MonoBehaviour)go.AddComponent(type);
        var onShowStart = type.GetMethod("OnShowStart");
        view.OnShowCallback.AddListener(() => onShowStart.Invoke(viewModel, null));
        SignalStream.Get("加载节点", name).ConnectReceiver(new SignalReceiver().SetOnSignalCallback(_ => view.Show()));
        ViewModels[type.Name] = viewModel;
        Views[type.Name] = view;
    }

    /// <summary>
    /// A button object; the component's inspector values are set before it wakes, as the scene loader does.
    /// </summary>
    private T AddButton<T>(string name, Action<T> inspector = null) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (typeof(T) != typeof(UIButton)) go.AddComponent<UIButton>();
        var component = go.AddComponent<T>();
        inspector?.Invoke(component);
        go.SetActive(true);
        Buttons[name] = go;
        return component;
    }

    /// <summary>
    /// The button's PointerClick behaviour (AddBehaviour gives the one already there).
    /// </summary>
    private static UIBehaviour Click(GameObject button)
    {
        return button.GetComponent<UIButton>().behaviours.AddBehaviour(UIBehaviour.Name.PointerClick);
    }

    public void Tap(string button)
    {
        Click(Buttons[button]).Event.Invoke();
    }

    public T Get<T>() where T : MonoBehaviour
    {
        return (T)ViewModels[typeof(T).Name];
    }

    /// <summary>
    /// The bubble list's binding: one row object a message, with DataContext, CanvasGroup and AutoDestroy.
    /// </summary>
    private void OnBubbleListChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            foreach (var row in _bubbleRows.Values) UnityEngine.Object.Destroy(row);
            _bubbleRows.Clear();
        }
        foreach (var item in e.OldItems ?? new object[0])
        {
            if (_bubbleRows.Remove(item, out var row)) UnityEngine.Object.Destroy(row);
        }
        foreach (var item in e.NewItems ?? new object[0])
        {
            var row = new GameObject("冒泡消息行");
            row.AddComponent<DataContext>().Source = item;
            row.AddComponent<CanvasGroup>();
            row.AddComponent<AutoDestroy>();
            _bubbleRows[item] = row;
        }
    }

    private static Color Html(string html)
    {
        ColorUtility.TryParseHtmlString(html, out var color);
        return color;
    }
}
