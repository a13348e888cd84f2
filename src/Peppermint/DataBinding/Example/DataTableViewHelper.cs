/*
 * Declares four plain enumerations in the example namespace; with no explicit values, each member
 * numbers from zero in declaration order.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Reflection;


using TMPro;

namespace Peppermint.DataBinding.Example
{
    public enum ColorTag {
        Red,
        Green,
        Blue,
    }

    /// <summary>
    /// Position sets each value: ENU is 0, CHT is 4.
    /// </summary>
    public enum Language
    {
        ENU,
        FRA,
        JPN,
        CHS,
        CHT,
    }

    public enum ComponentCategory
    {
        Binder,
        TwoWayBinder,
        Setter,
        Getter,
        Selector,
    }

    public enum ShopItemType
    {
        Gold,
        Gem,
    }
}
