/*
 * Shows or hides groups of GameObjects by channel: Start gathers every configured target into an
 * ActiveStateModifier, then activates the targets of each config whose value contains the current
 * channel name, ignoring case. Setting StringValue later turns every target off, then on for the
 * first config whose value matches exactly, and applies the result.
 */
using Peppermint.DataBinding;
using System;
using UnityEngine;

public class ChannelSelector : MonoBehaviour
{
    [HideInInspector]
    public string enumType = nameof(ChannelType);

    public Config[] configs;

    ActiveStateModifier asm;

    public string StringValue
    {
        // asm is created in Start, so this setter needs Start to have run first.
        set
        {
            asm.SetAll(false);
            var config = Array.Find(configs, x => x.value == value);
            if (config != null)
            {
                asm.SetRange(config.targets, true);
            }
            asm.Apply();
        }
    }

    private void Start()
    {
        var platform = JavaManager.ChannelType.ToLower();
        asm = new ActiveStateModifier();
        foreach (var config in configs)
        {
            asm.AddRange(config.targets);
        }
        asm.Init();
        foreach (var config in configs)
        {
            // A substring test, so a config value containing the lowercased channel name enables
            // its targets.
            bool enable = config.value.ToLower().Contains(platform);
            foreach (var t in config.targets)
            {
                if (enable)
                {
                    t.SetActive(true);
                }
                else
                {
                    t.SetActive(false);
                }
            }
        }
    }

    [Serializable]
    public class Config
    {
        [EnumNamePopup(nameof(enumType))]
        public string value;
        public GameObject[] targets;
    }
}
