using System.Windows.Forms;
using QUAVIREX.Shared.Controls;
using Xunit;

namespace SharedControls.Tests
{
    public class NumericTextBoxTests
    {
        /// <summary>Hands a typed character to the box as the keyboard would.</summary>
        private class TypingInt32TextBox : Int32TextBox
        {
            public bool Type(char c)
            {
                KeyPressEventArgs e = new KeyPressEventArgs(c);
                OnKeyPress(e);
                return !e.Handled;
            }
        }

        [Fact]
        public void Int32TextBox_AcceptsDigitsAndRefusesTextSignsAndOverflow()
        {
            using (TypingInt32TextBox box = new TypingInt32TextBox())
            {
                Assert.True(box.Type('7'));
                Assert.False(box.Type('x'));
                Assert.False(box.Type('-'));        // negatives are off

                box.Text = "123";
                Assert.Equal(123, box.Value);
                box.Text = "99999999999";           // beyond Int32
                Assert.Equal(0, box.Value);
            }
        }

        [Fact]
        public void FloatTextBox_KeepsTheLastValueWhenANegativeIsEnteredWithNegativesOff()
        {
            using (FloatTextBox box = new FloatTextBox { DecimalPlaces = 2 })
            {
                int changes = 0;
                box.ValueChanged += (s, e) => changes++;

                box.Text = 2.5f.ToString();
                Assert.Equal(2.5f, box.Value);
                Assert.Equal(1, changes);

                box.Text = (-3f).ToString();
                Assert.Equal(2.5f, box.Value);
                Assert.Equal(2.5f.ToString("0.##"), box.Text);

                box.Text = "abc";
                Assert.Equal(0f, box.Value);
            }
        }
    }
}
