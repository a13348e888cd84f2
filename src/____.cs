/*
 * A button component that, on click, fetches a config record by Id from the HTTP API and shows its
 * title and content in the prompt dialog.
 */
using System.Collections;
using Doozy.Runtime.Mody;
using Doozy.Runtime.UIManager.Components;
using static Doozy.Runtime.UIManager.UIBehaviour;
using Hope.Common.Code;
using Hope.Common.Protocol;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

[RequireComponent(typeof(UIButton))]
public class 读取配置 : MonoBehaviour
{
    public int Id;

    private UIButton _button;

    /// <summary>
    /// The click behaviour is registered once here; if the UIButton is absent, the error is logged
    /// and no click handling is set up.
    /// </summary>
    private void Awake()
    {
        _button = GetComponent<UIButton>();
        if (_button == null)
        {
            Debug.LogErrorFormat("ReadSystemConfigButton 按钮不存在 {0}", name);
            return;
        }

        _button.behaviours.AddBehaviour(Name.PointerClick).Event.AddListener(OnButtonClick);
    }

    private void OnButtonClick()
    {
        StartCoroutine(LoadConfig());
    }

    IEnumerator LoadConfig()
    {
        // With Id 5, the request goes to ApiHost followed by "/api/config/read?id=5".
        string url = JavaManager.ApiHost + "/api/config/read?id=" + Id;
        using UnityWebRequest webRequest = UnityWebRequest.Get(url);
        yield return webRequest.SendWebRequest();
        // On an HTTP or network error, nothing is shown.
        if (!webRequest.isHttpError && !webRequest.isNetworkError)
        {
            AnnouncementObject announcementObject = JsonConvert.DeserializeObject<AnnouncementObject>(webRequest.downloadHandler.text);
            // A body that deserializes to null, such as the JSON literal null, shows a config
            // error naming the Id instead.
            if (announcementObject != null)
            {
                提示框视图.Instance.Show(announcementObject.title, announcementObject.content);
            }
            else
            {
                提示框视图.Instance.Show("读取配置",string.Format("配置错误({0})",Id));
            }
        }
    }
}
