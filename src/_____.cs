/*
 * Shows a red-dot marker until its button is clicked once. The click is remembered in PlayerPrefs
 * under "红点" plus the marker's object name, so the dot stays hidden in later sessions.
 */
using Doozy.Runtime.Mody;
using Doozy.Runtime.UIManager.Components;
using static Doozy.Runtime.UIManager.UIBehaviour;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


[RequireComponent(typeof(UIButton))]
public class 红点控制器 : MonoBehaviour
{
    public GameObject RedItem;

    private UIButton _button;

    private void Awake()
    {
        _button = GetComponent<UIButton>();
        if (_button == null)
        {
            Debug.LogErrorFormat("ReadSystemConfigButton 按钮不存在 {0}", name);
            return;
        }

        _button.behaviours.AddBehaviour(Name.PointerClick).Event.AddListener(OnButtonClick);

        // Any stored value other than 1 shows the marker, including the default 0 returned when
        // the key is absent.
        var read = PlayerPrefs.GetInt("红点" + RedItem.name, 0);
        if (read == 1)
        {
            RedItem.SetActive(false);
        }
        else
        {
            RedItem.SetActive(true);
        }
    }

    private void OnButtonClick()
    {
        // The key is built from RedItem.name, so two markers with the same object name share one
        // flag.
        PlayerPrefs.SetInt("红点" + RedItem.name, 1);
        RedItem.SetActive(false);
    }
}
