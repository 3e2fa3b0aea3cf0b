// Stand-in for DevExpress.LookAndFeel and DevExpress.Skins (DefaultLookAndFeel, UserLookAndFeel, TouchUIMode,
// RibbonSkins): the skin name and touch mode are kept as settings; Windows Forms draws with its own look.
using System.ComponentModel;

namespace DevExpress.LookAndFeel
{
    public enum TouchUIMode { Default, True, False }

    /// <summary>Look-and-feel settings (skin name).</summary>
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

        public string SkinName { get; set; } = "DevExpress Style";
    }

    /// <summary>Component that holds the application's default look and feel.</summary>
    public class DefaultLookAndFeel : Component
    {
        public DefaultLookAndFeel() { }
        public DefaultLookAndFeel(IContainer container) { container?.Add(this); }

        public UserLookAndFeel LookAndFeel { get { return UserLookAndFeel.Default; } }
    }
}

namespace DevExpress.Skins
{
    /// <summary>A skin (only its existence is used).</summary>
    public class Skin
    {
        internal Skin() { }
    }

    /// <summary>The ribbon skins; the one asked for is the look-and-feel's skin.</summary>
    public static class RibbonSkins
    {
        public static Skin GetSkin(DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel)
        {
            return new Skin();
        }
    }
}
