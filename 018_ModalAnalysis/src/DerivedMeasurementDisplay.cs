using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using QUAVIREX.Modal.Structs;

namespace ModalAnalysis
{
	/// <summary>
	/// The stability pane's list of the project's derived measurements. Checking or unchecking one
	/// hands the checked ones to the pane, which draws their stability diagrams; the selection can
	/// be kept (SaveSelectedMeasurements) and brought back when the project is shown again.
	/// </summary>
	public class DerivedMeasurementDisplay : UserControl
	{
		private readonly DerivedMeasSelectedDelegate _dmsd;
		private ModalProjectStruct _project;
		private List<string> _savedIds = new List<string>();
		private bool _ignoreCheck;

		private Label labelTitle;
		private CheckedListBox listDerivedMeas;

		public DerivedMeasurementDisplay(DerivedMeasSelectedDelegate dmsd)
		{
			InitializeComponent();

			_dmsd = dmsd;
		}

		/// <summary>
		/// Lists the project's derived measurements, none checked; with restoreSelection those
		/// that were checked when the selection was last saved for this project are checked again
		/// (without telling the pane).
		/// </summary>
		public void Populate(ModalProjectStruct project, bool restoreSelection)
		{
			if (_project != project)
				_savedIds.Clear();
			_project = project;

			_ignoreCheck = true;
			listDerivedMeas.Items.Clear();
			foreach (DerivedMeasurement dm in project.GetDerivedMeasurements())
				listDerivedMeas.Items.Add(dm, restoreSelection && _savedIds.Contains(dm.Id));
			_ignoreCheck = false;
		}

		/// <summary>
		/// Checks the given measurements alone (matched by Id); with repopulate the list is first
		/// made again from the project, with notify the pane is handed the new selection.
		/// </summary>
		public void SelectDerivedMeas(List<DerivedMeasurement> listDerivedMeas, bool repopulate, bool notify)
		{
			List<string> ids = listDerivedMeas.Select(x => x.Id).ToList();

			if (repopulate && _project != null)
				Populate(_project, false);

			_ignoreCheck = true;
			for (int i = 0; i < this.listDerivedMeas.Items.Count; i++)
				this.listDerivedMeas.SetItemChecked(i, ids.Contains(((DerivedMeasurement)this.listDerivedMeas.Items[i]).Id));
			_ignoreCheck = false;

			if (notify)
				Recalculate();
		}

		/// <summary>
		/// How many measurements are checked.
		/// </summary>
		public int SelectedItems
		{
			get { return listDerivedMeas.CheckedItems.Count; }
		}

		/// <summary>
		/// Hands the checked measurements to the pane again, which draws them anew.
		/// </summary>
		public void Recalculate()
		{
			_dmsd(listDerivedMeas.CheckedItems.Cast<DerivedMeasurement>().ToList());
		}

		public void SaveSelectedMeasurements()
		{
			_savedIds = listDerivedMeas.CheckedItems.Cast<DerivedMeasurement>().Select(x => x.Id).ToList();
		}

		private void listDerivedMeas_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			if (_ignoreCheck)
				return;

			// The check changes after this event, so the new selection is made from the event.
			List<DerivedMeasurement> selected = new List<DerivedMeasurement>();
			for (int i = 0; i < listDerivedMeas.Items.Count; i++)
			{
				bool isChecked = i == e.Index ? e.NewValue == CheckState.Checked : listDerivedMeas.GetItemChecked(i);
				if (isChecked)
					selected.Add((DerivedMeasurement)listDerivedMeas.Items[i]);
			}
			_dmsd(selected);
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.labelTitle = new System.Windows.Forms.Label();
			this.listDerivedMeas = new System.Windows.Forms.CheckedListBox();
			this.SuspendLayout();
			// 
			// labelTitle
			// 
			this.labelTitle.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(159, 24);
			this.labelTitle.Text = "Derived Measurements";
			this.labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// listDerivedMeas
			// 
			this.listDerivedMeas.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listDerivedMeas.CheckOnClick = true;
			this.listDerivedMeas.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listDerivedMeas.IntegralHeight = false;
			this.listDerivedMeas.Name = "listDerivedMeas";
			this.listDerivedMeas.TabIndex = 0;
			this.listDerivedMeas.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.listDerivedMeas_ItemCheck);
			// 
			// DerivedMeasurementDisplay
			// 
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.Controls.Add(this.listDerivedMeas);
			this.Controls.Add(this.labelTitle);
			this.Name = "DerivedMeasurementDisplay";
			this.Size = new System.Drawing.Size(159, 331);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
