/*
 * Checks two rules of the drawn controls in isolation, with each test first calling
 * AScale.SetRatio: a numeric control whose minimum is raised past its value, and a label trimmed
 * to fit its rectangle.
 */
using System.Drawing;
using System.Windows.Forms;
using ACtrls;
using Xunit;

namespace GProfile.Tests
{
    /// <summary>
    /// The rules the drawn controls keep, whatever page they are on.
    /// </summary>
    public class ControlTests
    {
        [Fact]
        public void NumericKeepsItsValueInsideARangeRaisedPastIt()
        {
            AScale.SetRatio();
            ANumeric n = new ANumeric { Value = 50 };
            // Raising the minimum to 200 pulls the maximum up to 201 and the value from 50 up to
            // 200.
            n.MinValue = 200;
            Assert.Equal(new[] { 200, 201, 200 }, new[] { n.MinValue, n.MaxValue, n.Value });
        }

        [Fact]
        public void LabelTooNarrowForFourLettersIsTrimmedToTheDots()
        {
            AScale.SetRatio();
            using (Form owner = new Form())
            {
                ALabel label = new ALabel { Owner = owner, Rectangle = new Rectangle(0, 0, 26, 20) };
                label.Text = "a b c d e f g h";
                label.TrimLeft();
                Assert.Equal("...", label.Text);
            }
        }
    }
}
