/*
 * Generic base for bindable view models: in play mode Awake stores the component as a static
 * singleton for T, and Start registers it as a binding source under its runtime type name before
 * calling the subclass's OnStart. It also exposes two bindable command properties whose setters
 * raise change notifications through SetProperty.
 */
using Peppermint.DataBinding;
using UnityEngine;

public abstract class BaseViewModel<T> : BindableMonoBehaviour where T : Component
{
    /// <summary>
    /// Static fields are per closed generic type, so each T has its own slot; a later Awake
    /// overwrites an earlier one.
    /// </summary>
    protected static T _instance;

    private ICommand _关闭按钮;
    private ICommand _重置按钮;

    protected abstract void OnStart();

    public ICommand 关闭按钮
    {
        get
        {
            return _关闭按钮;
        }
        set
        {
            SetProperty(ref _关闭按钮, value, nameof(关闭按钮));
        }
    }

    public ICommand 重置按钮
    {
        get
        {
            return _重置按钮;
        }
        set
        {
            SetProperty(ref _重置按钮, value, nameof(重置按钮));
        }
    }

    public static T Instance
    {
        get
        {
            return _instance;
        }
    }

    protected virtual void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }
        _instance = this as T;
    }

    protected virtual void Start()
	{
        BindingHelper.AddSource(GetType().Name, this);
        OnStart();
    }

	public virtual void OnShowStart()
	{
		Debug.LogFormat("OnShowStart {0}", GetType().Name);
	}

}
