// Stand-in for DevExpress.Utils appearance types (AppearanceObject, SerializableAppearanceObject, AppearanceOptions,
// DefaultBoolean, HorzAlignment): plain holders of colours and fonts that the Windows Forms stand-ins read when they
// draw; a colour or font counts only where its Use* option is on or it has been set.
using System;
using System.Drawing;

namespace DevExpress.Utils
{
    /// <summary>Three-state flag: a set value or the control's default.</summary>
    public enum DefaultBoolean { True, False, Default }

    /// <summary>Horizontal alignment of a glyph or text in a cell.</summary>
    public enum HorzAlignment { Default, Near, Center, Far }

    /// <summary>Which of an appearance's values are in force.</summary>
    public class AppearanceOptions
    {
        public bool UseBackColor { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseFont { get; set; }
    }

    /// <summary>Colours and font of one visual element.</summary>
    public class AppearanceObject
    {
        private static Font _defaultFont = SystemFonts.DefaultFont;
        private Color _backColor = Color.Empty;
        private Color _foreColor = Color.Empty;
        private Font _font;

        /// <summary>Font every appearance falls back to (the suite switches it for touch mode).</summary>
        public static Font DefaultFont
        {
            get { return _defaultFont; }
            set { _defaultFont = value ?? SystemFonts.DefaultFont; }
        }

        public AppearanceOptions Options { get; } = new AppearanceOptions();

        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; Options.UseBackColor = !value.IsEmpty; }
        }

        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; Options.UseForeColor = !value.IsEmpty; }
        }

        public Font Font
        {
            get { return _font ?? DefaultFont; }
            set { _font = value; Options.UseFont = value != null; }
        }

        /// <summary>The back colour in force, else the given default.</summary>
        internal Color BackColorOr(Color fallback) { return Options.UseBackColor && !_backColor.IsEmpty ? _backColor : fallback; }
        internal Color ForeColorOr(Color fallback) { return Options.UseForeColor && !_foreColor.IsEmpty ? _foreColor : fallback; }
        internal Font FontOr(Font fallback) { return Options.UseFont && _font != null ? _font : fallback; }

        public Color GetBackColor() { return BackColorOr(SystemColors.Window); }
        public Color GetForeColor() { return ForeColorOr(SystemColors.WindowText); }
    }

    /// <summary>Appearance that the designer serializes (same values).</summary>
    public class SerializableAppearanceObject : AppearanceObject
    {
    }
}
