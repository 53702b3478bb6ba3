// Stand-in for Odin Inspector's attributes (Sirenix.OdinInspector). They only shape the Unity
// editor's inspector, so here they take their arguments and do nothing.
using System;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes { Small = 0, Medium = 22, Large = 31, Gigantic = 62 }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string name, ButtonSizes buttonSize) { }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public sealed class HorizontalGroupAttribute : Attribute
    {
        public HorizontalGroupAttribute(string group, float width = 0) { }
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PropertyTooltipAttribute : Attribute
    {
        public PropertyTooltipAttribute(string tooltip) { }
    }
}
