using System.Drawing;
using System.Windows.Forms;

namespace ModalAnalysis
{
	/// <summary>
	/// The key to the stability diagram's symbols, drawn over the plot's top right corner while the
	/// symbols are shown: a pole stable in frequency ('f'), in frequency and damping ('d'), and
	/// stable over the repeated orders that make it a mode ('s').
	/// </summary>
	public class ModalStabilityPlotLegend : UserControl
	{
		private const int ROW_HEIGHT = 20;

		private static readonly string[] _texts = { "Stable frequency", "Stable frequency and damping", "Stable pole" };

		public ModalStabilityPlotLegend()
		{
			this.BackColor = SystemColors.ControlLightLight;
			this.BorderStyle = BorderStyle.FixedSingle;
			this.Font = new Font("Microsoft Sans Serif", 8.25F);
			this.Name = "ModalStabilityPlotLegend";
			this.Size = new Size(190, 3 * ROW_HEIGHT + 6);
			this.DoubleBuffered = true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			Image[] symbols = { Properties.Resources.legend_plus, Properties.Resources.legend_circle, Properties.Resources.legend_square };
			for (int i = 0; i < symbols.Length; i++)
			{
				int y = 3 + i * ROW_HEIGHT;
				e.Graphics.DrawImage(symbols[i], 4, y + (ROW_HEIGHT - 16) / 2, 16, 16);
				TextRenderer.DrawText(e.Graphics, _texts[i], Font, new Rectangle(26, y, Width - 30, ROW_HEIGHT), ForeColor,
					TextFormatFlags.Left | TextFormatFlags.VerticalCenter);
			}
		}
	}
}
