using System.Windows.Forms;
using QUAVIREX.Modal.Structs;
using LorraRex;

namespace ModalAnalysis.ContentPanes
{
	/// <summary>
	/// The Stability pane of the main window: the stability analysis of the project's derived
	/// measurements (stability diagram, curve fit, mode-shape tree, stability options) with its
	/// camera tab, filling the whole pane.
	/// </summary>
	public class Content_Stability : UserControl, IModalContentPane
	{
		private Stability_Analysis _stabilityAnalysis;

		private QUAVIREX_log _logger;

		public Content_Stability(QUAVIREX_log logger, Form parentForm)
		{
			InitializeComponent();
			this._logger = logger;

			_stabilityAnalysis = new Stability_Analysis(_logger, parentForm);
			_stabilityAnalysis.Dock = DockStyle.Fill;
			Controls.Add(_stabilityAnalysis);
		}

		#region IModalContentPane methods
		public void LoadProject(ModalProjectStruct project)
		{
			this._stabilityAnalysis.LoadProject(project);
		}

		public void UnitPreferencesChanged()
		{
			this._stabilityAnalysis.UnitPreferencesChanged();
		}

		/// <summary>
		/// Keeps the measurements selected for when the pane is shown again; never blocks the
		/// switch.
		/// </summary>
		public bool ChangingContext(bool appClosing = false)
		{
			this._stabilityAnalysis.SaveSelectedMeasurements();
			return true;
		}

		public void Cleanup()
		{
			this._stabilityAnalysis.Cleanup();
		}

		public void OnMeasLocSettingsRequest()
		{
			this._stabilityAnalysis.OnMeasLocSettingsRequest();
		}
		#endregion

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// Content_Stability
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.Name = "Content_Stability";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
