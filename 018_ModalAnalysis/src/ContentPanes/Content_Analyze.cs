/*
 * Hosts one AnalysisContainer that fills the pane, and passes the modal content-pane calls on to
 * it: project loading, unit-preference changes, context switches and cleanup.
 */
using System.Windows.Forms;
using QUAVIREX.Modal.Calculations;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using LorraRex;

namespace ModalAnalysis.ContentPanes
{
	public partial class Content_Analyze : UserControl, IModalContentPane
	{
		private AnalysisContainer _analysisContainer;

		private QUAVIREX_log _logger;

		public Content_Analyze(QUAVIREX_log logger, Form parentForm)
		{
			InitializeComponent();
			this._logger = logger;

			// The container gets the shared logger and the parent form, and Fill docking makes it
			// cover the whole pane.
			_analysisContainer = new AnalysisContainer(_logger, parentForm);
			_analysisContainer.Dock = DockStyle.Fill;
			Controls.Add(_analysisContainer);
		}

		#region IModalContentPane methods
		public void LoadProject(ModalProjectStruct project)
		{
			this._analysisContainer.LoadProject(project);
		}

		public void UnitPreferencesChanged()
		{
			this._analysisContainer.SettingsChanged();
		}

		/// <summary>
		/// Pending measurement-location changes are processed before the container's own context
		/// switch, and the method always returns true.
		/// </summary>
		public bool ChangingContext(bool appClosing = false)
		{
			if (this._analysisContainer != null)
			{
				this._analysisContainer.ProcessChangedMeasurementLocations();
				this._analysisContainer.ChangingContext();
			}
			return true;
		}

		/// <summary>
		/// Uses the same order as ChangingContext: location changes are processed before the
		/// container cleans up.
		/// </summary>
		public void Cleanup()
		{
			if (this._analysisContainer != null)
			{
				this._analysisContainer.ProcessChangedMeasurementLocations();
				this._analysisContainer.Cleanup();
			}
		}
		#endregion

		public void OnMeasLocSettingsRequest()
		{
			this._analysisContainer.OnMeasLocSettingsRequest();
		}

		#region props
		public AnalysisContainer AnalysisContainer
		{
			get
			{
				return _analysisContainer;
			}
		}

		#endregion
	}
}
