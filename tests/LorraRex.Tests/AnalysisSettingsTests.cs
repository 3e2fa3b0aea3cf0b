using System.Drawing;
using LorraRex;
using Xunit;

namespace LorraRex.Tests
{
    public class AnalysisSettingsTests
    {
        [Fact]
        public void GridSettings_RoundTripThroughTheXmlBlob()
        {
            AnalysisSettings saved = new AnalysisSettings();
            saved.GridColor = Color.FromArgb(128, 10, 20, 30);
            saved.GridAnchor = new PointF(1.1f, -2.5f);
            saved.GridSize = new SizeF(33.3f, 0.25f);

            AnalysisSettings loaded = new AnalysisSettings();
            loaded.SetSettingsXml(saved.GetSettingsXML());
            Assert.Equal(saved.GridColor.ToArgb(), loaded.GridColor.ToArgb());
            Assert.Equal(saved.GridAnchor, loaded.GridAnchor);
            Assert.Equal(saved.GridSize, loaded.GridSize);

            // An unset anchor is saved as an empty element and read back as null.
            loaded.SetSettingsXml(new AnalysisSettings().GetSettingsXML());
            Assert.Null(loaded.GridAnchor);
        }
    }
}
