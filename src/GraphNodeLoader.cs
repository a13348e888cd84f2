/*
 * Button component that sends a Doozy signal built from two Inspector strings, a category and a
 * name, each time its UIButton is clicked.
 */
using Doozy.Runtime.Signals;
using Doozy.Runtime.UIManager;
using Doozy.Runtime.UIManager.Components;
using UnityEngine;

/// <summary>
/// Unity adds a UIButton when this component is added, so the null check in Awake should not
/// normally trigger.
/// </summary>
[RequireComponent(typeof(UIButton))]
public class GraphNodeLoader : MonoBehaviour
{
    //Inspector
    public string 分类;
    public string 名字;
    private UIButton _button;

    /// <summary>
    /// Adds a pointer-click behaviour to the button and listens to it; if no button is found, it
    /// logs an error and registers nothing.
    /// </summary>
    private void Awake()
    {
        _button = GetComponent<UIButton>();
        if (_button == null)
        {
            Debug.LogErrorFormat("帮助中心 按钮不存在 {0}", this.gameObject.name);
            return;
        }
        _button.behaviours.AddBehaviour(UIBehaviour.Name.PointerClick).Event.AddListener(OnButtonClick);
    }

    void OnButtonClick()
    {
        // Category and name come straight from the Inspector; an empty field is sent as it is.
        Signal.Send(分类, 名字);
    }
}
