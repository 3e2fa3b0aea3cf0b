using System.Windows.Forms;
using QUAVIREX.Shared.Controls;
using Xunit;

namespace SharedControls.Tests
{
    public class SliderTests
    {
        /// <summary>Hands key presses to the slider as the keyboard would.</summary>
        private class KeyedColorSlider : ColorSlider
        {
            public KeyedColorSlider() : base(0, 100, 50) { }

            public void Press(Keys key)
            {
                OnKeyDown(new KeyEventArgs(key));
            }

            public bool DialogKey(Keys key)
            {
                return ProcessDialogKey(key);
            }
        }

        [Fact]
        public void ColorSlider_KeysMoveTheValueWithinItsLimitsAndRaiseValueChanged()
        {
            using (Form form = new Form())
            using (KeyedColorSlider slider = new KeyedColorSlider { Width = 200, Height = 40 })
            {
                form.Controls.Add(slider);
                form.Show();
                int changes = 0;
                ScrollEventType lastScroll = ScrollEventType.EndScroll;
                slider.ValueChanged += (s, e) => changes++;
                slider.Scroll += (s, e) => lastScroll = e.Type;

                slider.Press(Keys.Right);
                Assert.Equal(50 + (int)slider.SmallChange, slider.Value);
                Assert.Equal(1, changes);
                Assert.Equal(ScrollEventType.SmallIncrement, lastScroll);

                slider.Press(Keys.End);
                slider.Press(Keys.Right);
                Assert.Equal(100, slider.Value);
                Assert.Equal(2, changes);
                Application.DoEvents();
            }
        }

        [Fact]
        public void ColorSlider_LeavesEnterToTheDialogsAcceptButton()
        {
            using (Form form = new Form())
            using (Button ok = new Button())
            using (KeyedColorSlider slider = new KeyedColorSlider { Width = 200, Height = 40 })
            {
                int clicks = 0;
                ok.Click += (s, e) => clicks++;
                form.Controls.Add(ok);
                form.Controls.Add(slider);
                form.AcceptButton = ok;
                form.Show();

                Assert.True(slider.DialogKey(Keys.Enter));
                Assert.Equal(1, clicks);
                Assert.Equal(50, slider.Value);
                Application.DoEvents();
            }
        }
    }
}
