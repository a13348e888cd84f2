/*
 * Declares a delegate type that maps an item and template configs to a GameObject.
 */
using UnityEngine;

namespace Peppermint.DataBinding {
    public delegate GameObject SelectViewTemplateDelegate(object item, ViewTemplateConfig[] configs);
}
