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
    }
}
