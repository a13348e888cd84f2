// Stand-in for Unity's UI packages: UnityEngine.UI (ScrollRect), UnityEngine.EventSystems and TextMeshPro
// (TMPro), the last two named only in using lines.
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        /// <summary>
        /// 0 is the bottom, 1 the top.
        /// </summary>
        public float verticalNormalizedPosition { get; set; } = 1f;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text { get; set; }
    }
}
