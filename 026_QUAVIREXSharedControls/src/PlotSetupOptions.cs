/*
 * Presents a plot-options dialog in one of two layouts, a fixed form of controls or a DevExpress
 * accordion for touch use, and moves a set of plot preferences into and out of its controls. The
 * constructor builds the chosen layout and adds the amplitude-unit grid's columns and rows, with
 * fewer when the acquisition flag is set. For acquisition it also hides the orbit, legend and
 * step-percentage controls and pulls the remaining sections up. A caller then runs SetPreferences,
 * which fills the controls and keeps a snapshot of the six amplitude units, shows the form, and
 * calls GetPreferences, which reads the controls back, turns grid strings into enum values and
 * sets AmplitudeUnitsChanged by comparing against that snapshot. Without a prior SetPreferences,
 * any grid cell the user has not picked is still null, and GetAmpUnitsFromString throws on it.
 */
using System;
using System.Windows.Forms;
using System.Media;
using System.Drawing;
using QUAVIREX.Common;

namespace QUAVIREX.Shared.Controls {
	/// <summary>
	/// Both initializers create controls under the same field names, so every method below works on
	/// whichever layout the constructor built; only the accordion fields exist in just one of them.
	/// </summary>
	public class PlotSetupOptions : Form {
		#region Members Variables
		/// <summary>
		/// When true, the grid has just the Displacement row and no Transient column.
		/// GetPreferences then returns the acceleration, transient and path units from the snapshot
		/// instead of from cells that do not exist.
		/// </summary>
		bool _isAcq;
		/// <summary>
		/// Read only in SetPreferences, to check the acquisition type before enabling the orbit
		/// spectrum-limit box.
		/// </summary>
		IPlotManager _pltMgr;

		// Amp Unit Modes...
		enAmplitudeUnits _prvDispWfrmAmpUnits = enAmplitudeUnits.Unknown;
		/// <summary>
		/// These snapshot fields hold the units passed to SetPreferences and stay Unknown until it
		/// runs. GetPreferences compares its result against all six to decide
		/// AmplitudeUnitsChanged, and in acquisition mode it hands the acceleration, transient and
		/// path snapshots straight back.
		/// </summary>
		enAmplitudeUnits _prvAccelWfrmAmpUnits = enAmplitudeUnits.Unknown;
		enAmplitudeUnits _prvDispSpecAmpUnits = enAmplitudeUnits.Unknown;
		enAmplitudeUnits _prvAccelSpecAmpUnits = enAmplitudeUnits.Unknown;
		enAmplitudeUnits _prvUnitsTrans = enAmplitudeUnits.Unknown;
		/// <summary>
		/// Path units have no cell in the grid, so this value comes back either unchanged in
		/// acquisition mode or replaced by the transient units otherwise.
		/// </summary>
		enAmplitudeUnits _prvUnitsPath = enAmplitudeUnits.Unknown;

		/// <summary>
		/// Gap between the Cancel button's bottom edge and the form's full height, taken right
		/// after the layout is built. In the classic layout the button ends at y 700 in a 708-high
		/// client area, so the gap is 8 plus the window frame; the constructor reuses it to resize
		/// the form after moving the buttons.
		/// </summary>
		int _dHeight;
		/// <summary>
		/// Same idea horizontally: the classic Cancel button ends at x 371 in a 383-wide client
		/// area, so the gap is 12 plus the frame width.
		/// </summary>
		int _dWidth;

        #endregion

		/// <summary>
		/// Builds one of the two layouts, then completes the grid, which the designers leave
		/// without columns or rows. When isAcq is true it also collapses the sections that do not
		/// apply. pltMgr is stored without a null check, and SetPreferences dereferences it later.
		/// </summary>
		public PlotSetupOptions(IPlotManager pltMgr, bool isAcq = false,
								bool touchUIMode = false) {
            if( touchUIMode ) {
                // The touch initializer places the up-down box inside an accordion container; its
                // first child control is removed only after the box exists, as the existing note
                // says.
                InitializeComponentTouchUI();

                // Will not remove -- with -- InitializeComponentTouchUI()
                // so remove quickly post InitializeComponentTouchUI()
                this.nudNumHarmCur.Controls.RemoveAt( 0 );
            }
			else {
                // The classic layout positions every control on the form itself, which is what the
                // acquisition code below shifts by hand.
                InitializeComponent();
			}
			_pltMgr = pltMgr;
			_isAcq = isAcq;
			// Both margins must be measured here, before any control moves, because the
			// acquisition branch later rebuilds the form size from the moved button plus these
			// margins.
			_dHeight = this.Height - buttonCancel.Bottom;
			_dWidth = this.Width - buttonCancel.Right;

			// Neither designer adds columns or rows to the grid, so it is empty here and the block
			// runs. Columns go in as Sensor, Waveform, Spectrum and Transient, making them cell
			// indexes 0 to 3. Rows go in as Displacement and then Acceleration, indexes 0 and 1.
			// SetPreferences and GetPreferences address cells by exactly these indexes.
			if (dataGridAmpUnits.Rows.Count == 0) {
				this.dataGridAmpUnits.Columns.Add(this.SensorUnitsColumn);
				// Rows are added while only the Sensor column exists, so each string fills the
				// read-only sensor cell; the combo columns added afterwards give these rows empty
				// cells.
				this.dataGridAmpUnits.Rows.Add("Displacement");
				if (!_isAcq)
					this.dataGridAmpUnits.Rows.Add("Acceleration");
				// Adding the combo column after the rows gives each existing row its own combo
				// cell with the three unit names.
				this.dataGridAmpUnits.Columns.Add(this.WaveformColumn);
				// Row 1 exists only outside acquisition mode, so the same flag guards this edit.
				if (!_isAcq)
					(this.dataGridAmpUnits.Rows[1].Cells[1] as DataGridViewComboBoxCell).Items.Remove("Displacement");
				this.dataGridAmpUnits.Columns.Add(this.SpectrumColumn);
				// The Transient column exists only outside acquisition mode, which is why
				// SetPreferences and GetPreferences touch cell index 3 only under the same
				// condition.
				if (!_isAcq) {
					this.dataGridAmpUnits.Columns.Add(this.TransientColumn);
					// The acceleration row's transient cell is locked, so the transient unit is
					// chosen only in the Displacement row, which is the cell GetPreferences reads.
					dataGridAmpUnits.Rows[1].Cells[3].ReadOnly = true;
				}
                // The classic grid is shrunk to fit its content; the touch grid fills its columns
                // and autosizes rows, so it is left alone.
                if( !touchUIMode ) {
				    // GetColumnsWidth with the None filter adds up every column. With four 89-wide
				    // columns that is 356, or 267 with three in acquisition mode, plus the
				    // row-header width and 2.
				    dataGridAmpUnits.Width = dataGridAmpUnits.Columns.GetColumnsWidth(DataGridViewElementStates.None) + dataGridAmpUnits.RowHeadersWidth + 2;
				    // Height is all row heights plus the header height plus 7, so the one-row
				    // acquisition grid ends higher than the two-row one, and the code below uses
				    // that difference.
				    dataGridAmpUnits.Height = dataGridAmpUnits.Rows.GetRowsHeight(DataGridViewElementStates.None) + dataGridAmpUnits.ColumnHeadersHeight + 7;
                }
			}

			// Collapses the dialog for acquisition: each hidden block's height is added to dTop,
			// and every control below it moves up by the running total. In the touch layout the
			// accordion does the stacking, so only the Visible changes and the final resize apply
			// there.
			if (isAcq) {
                if( touchUIMode ) {
                    // Drops the Orbit Plot Options element from the accordion, so its container of
                    // orbit controls is no longer reachable.
                    this.accordionControl1.Elements.Remove( accordionControlElement4 );
                }

                // 1. Ampl. Units Panel
                int dTop = this.checkAutoscale.Top - this.dataGridAmpUnits.Bottom;
                // Vertical step from Sync Cursors to Legend, 171 minus 148 = 23 in the classic
                // layout; it is the space freed by hiding the legend box. dTop itself is the
                // distance from the grid's new bottom to Autoscale, so Autoscale moves to sit
                // right under the grid.
                int dTop2 = this.checkLegend.Top - this.checkSyncCursors.Top;
                if( !touchUIMode ) {
				    // With a one-row grid ending at, say, y 95, dTop is 125 - 95 = 30, so
				    // Autoscale moves to 95 and Sync Cursors from 148 to 118.
				    this.checkAutoscale.Top -= dTop;
				    this.checkSyncCursors.Top -= dTop;
                }
				// The legend box is hidden only here, but its Checked state still round-trips
				// through SetPreferences and GetPreferences.
				this.checkLegend.Visible = false;

                // 2. Waveform Panel
                dTop += dTop2;
                // The step-percentage row is hidden below, and this is the space it frees: 258 -
                // 236 = 22 in the classic layout.
                dTop2 = this.labelStepPerc.Top - this.checkWfrmTimeRevs.Top;
                if( !touchUIMode ) {
				    // Continuing the example, dTop is now 30 + 23 = 53, so the waveform header
				    // moves from 200 to 147 and its checkbox from 236 to 183.
				    this.panelWfrm.Top -= dTop;
				    this.checkWfrmTimeRevs.Top -= dTop;
                }

                // 3. Spectrum Panel
                dTop += dTop2;
                if( !touchUIMode ) {
				    // Now dTop is 53 + 22 = 75, so the spectrum header goes from 284 to 209, and
				    // every spectrum control below it moves by the same amount to keep its
				    // spacing.
				    this.panelSpec.Top -= dTop;
				    this.checkSpecFreqOrders.Top -= dTop;
				    this.checkSpecDecibel.Top -= dTop;
				    this.checkSpecLogAmpl.Top -= dTop;
				    this.checkAutoPeakLocate.Top -= dTop;
				    this.checkHarmCursor.Top -= dTop;
				    this.labelNumHarmCursor.Top -= dTop;
				    this.nudNumHarmCur.Top -= dTop;
                }

                // 4. Orbit Panel
                dTop += this.panelAmpUnitModes.Top - this.panelOrbit.Top;
				// The orbit header, its controls and the step-percentage pair are hidden in both
				// layouts. Before this, dTop grew by the whole orbit block, 556 - 465 = 91 in the
				// classic layout, giving 166 in the example.
				panelOrbit.Visible = false;
				// The orbit boxes are only hidden, so their values still pass through
				// SetPreferences, GetPreferences and the closing check.
				this.checkOrbitSpecLim.Visible = false;
				this.checkOrbitRevs.Visible = false;
				this.textOrbitRevs.Visible = false;
				this.labelStepPerc.Visible = false;
				this.comboStepPerc.Visible = false;

                // 5. Amp. Units Mode Panel
                if( !touchUIMode ) {
				    // With dTop 166 the unit-mode header moves from 556 to 390, and its three
				    // label-and-combo pairs follow.
				    this.panelAmpUnitModes.Top -= dTop;
				    this.labelDisp.Top -= dTop;
				    this.comboUnitModeDisp.Top -= dTop;
				    this.labelVel.Top -= dTop;
				    this.comboUnitModeVel.Top -= dTop;
				    this.labelAccel.Top -= dTop;
				    this.comboUnitModeAccel.Top -= dTop;

				    // 6. Buttons
				    this.buttonOK.Top -= dTop;
				    // The OK and Cancel buttons move by the same total, 677 to 511 in the example,
				    // which sets the new bottom edge used for the resize.
				    this.buttonCancel.Top -= dTop;
                }            
                
                // 7. Resize Controls
				this.Height = buttonCancel.Bottom + _dHeight;
				this.Width = buttonCancel.Right + _dWidth;
			}
		}

		private void BuildAmpUnitsGrid(structAmpUnits ampUnits) {
			if (dataGridAmpUnits.Rows.Count == 0) {
				dataGridAmpUnits.Columns.Add(this.SensorUnitsColumn);
				dataGridAmpUnits.Rows.Add("Displacement");
				dataGridAmpUnits.Rows.Add("Acceleration");
				this.dataGridAmpUnits.Columns.Add(this.WaveformColumn);
				dataGridAmpUnits.Columns.Add(this.SpectrumColumn);
				this.dataGridAmpUnits.Columns.Add(this.TransientColumn);
				dataGridAmpUnits.Rows[1].Cells[3].ReadOnly = true;
			}
			// Values are written as the strings the combo columns hold, "Displacement", "Velocity"
			// and "Acceleration". GetAmpUnitsFromString turns them back into enum values.
			dataGridAmpUnits.Rows[0].Cells[1].Value = GetStringFromAmpUnits(ampUnits.dispWfrmAmpUnits);
			dataGridAmpUnits.Rows[1].Cells[1].Value = GetStringFromAmpUnits(ampUnits.accelWfrmAmpUnits);
			dataGridAmpUnits.Rows[0].Cells[2].Value = GetStringFromAmpUnits(ampUnits.dispSpecAmpUnits);
			dataGridAmpUnits.Rows[1].Cells[2].Value = GetStringFromAmpUnits(ampUnits.accelSpecAmpUnits);
			dataGridAmpUnits.Rows[0].Cells[3].Value = GetStringFromAmpUnits(ampUnits.transAmpUnits);
		}

		/// <summary>
		/// Loads the controls from the caller's values and records the amplitude-unit snapshot, so
		/// it has to run before the form is shown and before GetPreferences. unitModes needs at
		/// least three entries; each becomes a combo index, where 0 is RMS, 1 is Pk and 2 is Pk-Pk,
		/// and an index outside 0 to 2 makes the combo throw. numHarmCursor must lie in the
		/// up-down's range of 2 to 50, or setting Value throws.
		/// </summary>
		public void SetPreferences(structAmpUnits ampUnits,
			                         enUnitMode[] unitModes,
			                         bool autoPeakLoc,
				                       bool harmSpecCursor,
				                       int numHarmCursor,
				                       bool autoscale,
				                       bool limOrbitRevs, float orbitRevs,
				                       bool limOrbitSpec, bool limTransSpec,
				                       bool wfrmTimeRevs,
				                       bool specFreqOrders, bool specLogAmpl, bool specDecibelAmpl,
				                       float decibelRef, bool showLegend,
															 double specRegionStepPerc, bool syncCursors) {

			// The snapshot is taken from the struct before any control changes, so GetPreferences
			// can tell whether the user's choices differ from what was passed in.
			_prvDispWfrmAmpUnits = ampUnits.dispWfrmAmpUnits;
			_prvAccelWfrmAmpUnits = ampUnits.accelWfrmAmpUnits;
			_prvDispSpecAmpUnits = ampUnits.dispSpecAmpUnits;
			_prvAccelSpecAmpUnits = ampUnits.accelSpecAmpUnits;
			_prvUnitsTrans = ampUnits.transAmpUnits;
			_prvUnitsPath = ampUnits.pathAmpUnits;
			// Cleared here so AmplitudeUnitsChanged reads false until GetPreferences runs again.
			_ampUnitsChanged = false;
			// Cells take the same strings the combo columns list. A unit outside the three names
			// is written as its ToString text, and GetAmpUnitsFromString rejects that text if the
			// user leaves the cell unchanged.
			dataGridAmpUnits.Rows[0].Cells[1].Value = GetStringFromAmpUnits(ampUnits.dispWfrmAmpUnits);
			dataGridAmpUnits.Rows[0].Cells[2].Value = GetStringFromAmpUnits(ampUnits.dispSpecAmpUnits);
			// In acquisition mode the acceleration row and transient column do not exist, so those
			// units live only in the snapshot.
			if (!_isAcq) {
				dataGridAmpUnits.Rows[1].Cells[1].Value = GetStringFromAmpUnits(ampUnits.accelWfrmAmpUnits);
				dataGridAmpUnits.Rows[1].Cells[2].Value = GetStringFromAmpUnits(ampUnits.accelSpecAmpUnits);
				dataGridAmpUnits.Rows[0].Cells[3].Value = GetStringFromAmpUnits(ampUnits.transAmpUnits);
			}

			// The enum value is used directly as the item position, so enUnitMode and the combo's
			// RMS, Pk, Pk-Pk order must line up.
			comboUnitModeDisp.SelectedIndex = (int)unitModes[0];
			comboUnitModeVel.SelectedIndex = (int)unitModes[1];
			comboUnitModeAccel.SelectedIndex = (int)unitModes[2];
			checkAutoPeakLocate.Checked = autoPeakLoc;
			checkHarmCursor.Checked = harmSpecCursor;
			nudNumHarmCur.Value = (decimal)numHarmCursor;
			// Setting Checked to the value it already has raises no CheckedChanged, so the enabled
			// state of the harmonic count controls is set here as well as in the handler.
			labelNumHarmCursor.Enabled = checkHarmCursor.Checked;
			nudNumHarmCur.Enabled = checkHarmCursor.Checked;
			checkAutoscale.Checked = autoscale;
			checkSyncCursors.Checked = syncCursors;
			checkLegend.Checked = showLegend;
			checkOrbitRevs.Checked = limOrbitRevs;
			// Written with the current culture, which is also what float.TryParse in
			// GetPreferences and ValidateRevs uses, so a value like 2.5 round-trips.
			textOrbitRevs.Text = orbitRevs.ToString();
			// Mirrors checkOrbitRevs_CheckedChanged for the same reason as the harmonic controls
			// above.
			textOrbitRevs.Enabled = checkOrbitRevs.Checked;

			// not applicable when acquiring dyn-comp data...
			if (_pltMgr.AcquisitionType == enAcquisitionType.dynCompSetup) {
				checkOrbitSpecLim.Checked = false;
				checkOrbitSpecLim.Enabled = false;
			}
			else {
				// Any other acquisition type restores the caller's value and unlocks the box,
				// undoing a lock left from an earlier call on the same form.
				checkOrbitSpecLim.Checked = limOrbitSpec;
				checkOrbitSpecLim.Enabled = true;
			}

			checkWfrmTimeRevs.Checked = wfrmTimeRevs;
			checkSpecFreqOrders.Checked = specFreqOrders;
			checkSpecLogAmpl.Checked = specLogAmpl;
			checkSpecDecibel.Checked = specDecibelAmpl;
			// SelectedItem finds the combo entry equal to the returned string; for example 0.75
			// selects "75%", and a value not in the list selects "50%".
			comboStepPerc.SelectedItem = ConverStepPercFromDouble( specRegionStepPerc );
        }

		/// <summary>
		/// Names a unit as the combo columns do. The enum's own name can be another name of the
		/// same value.
		/// </summary>
		private static string GetStringFromAmpUnits(enAmplitudeUnits units) {
			// For example, Velocity gives "Velocity". Any other value falls through to the enum's
			// own text, which matches no combo item.
			switch (units) {
				case enAmplitudeUnits.Displacement:
					return "Displacement";
				case enAmplitudeUnits.Velocity:
					return "Velocity";
				case enAmplitudeUnits.Acceleration:
					return "Acceleration";
				default:
					return units.ToString();
			}
		}

		/// <summary>
		/// Matching is exact and case-sensitive. A null cell value, as when nothing was selected,
		/// or any other text goes to the default branch and throws, so GetPreferences stops and its
		/// caller receives none of the values.
		/// </summary>
		private enAmplitudeUnits GetAmpUnitsFromString(string units) {
			switch (units) {
				case "Displacement":
					return enAmplitudeUnits.Displacement;
				case "Velocity":
					return enAmplitudeUnits.Velocity;
				case "Acceleration":
					return enAmplitudeUnits.Acceleration;
				default:
					throw new Exception("Unknown units detected.");
			}
        }

		/// <summary>
		/// Reads every control back into the out parameters and sets the change flag. The orbit
		/// revolution text falls back to 1 if it does not parse, and the step percentage falls back
		/// to 0.5 if nothing matches.
		/// </summary>
		public void GetPreferences(out structAmpUnits ampUnits,
				                       out enUnitMode[] unitModes,
			                           out bool autoPeakLoc,
				                       out bool harmSpecCursor, out int numHarmCursor,
				                       out bool autoscale,
			                           out bool limOrbitRevs, out float orbitRevs,
				                       out bool limOrbitSpec, out bool limTransSpec,
			                           out bool wfrmTimeRevs,
			                           out bool specFreqOrders, out bool specLogAmpl, out bool specDecibelAmpl,
				                       out bool showLegend,
				                       out double specRegionStepPerc, out bool syncCursors) {
			// The cast works because SetPreferences and the combo editor both put strings into
			// these cells.
			ampUnits.dispWfrmAmpUnits = GetAmpUnitsFromString((string)dataGridAmpUnits.Rows[0].Cells[1].Value);
			ampUnits.dispSpecAmpUnits = GetAmpUnitsFromString((string)dataGridAmpUnits.Rows[0].Cells[2].Value);
			if (!_isAcq) {
				ampUnits.accelWfrmAmpUnits = GetAmpUnitsFromString((string)dataGridAmpUnits.Rows[1].Cells[1].Value);
				ampUnits.accelSpecAmpUnits = GetAmpUnitsFromString((string)dataGridAmpUnits.Rows[1].Cells[2].Value);
				// Transient units come from the Displacement row, since the Acceleration row's
				// transient cell is read-only.
				ampUnits.transAmpUnits = GetAmpUnitsFromString((string)dataGridAmpUnits.Rows[0].Cells[3].Value);
				// Path units follow the transient units; the acquisition layout keeps both as stored.
				ampUnits.pathAmpUnits = ampUnits.transAmpUnits;
			}
			else {
				// In acquisition mode these four units have no cells, so the snapshot values go
				// back unchanged and cannot trip the change flag.
				ampUnits.accelWfrmAmpUnits = _prvAccelWfrmAmpUnits;
				ampUnits.accelSpecAmpUnits = _prvAccelSpecAmpUnits;
				ampUnits.transAmpUnits = _prvUnitsTrans;
				ampUnits.pathAmpUnits = _prvUnitsPath;
			}
			// True when any one of the six units differs from the snapshot; for example, switching
			// displacement waveform from Displacement to Velocity alone sets it.
			_ampUnitsChanged = _prvDispWfrmAmpUnits != ampUnits.dispWfrmAmpUnits ||   
						                  														_prvAccelWfrmAmpUnits != ampUnits.accelWfrmAmpUnits ||
																															_prvDispSpecAmpUnits != ampUnits.dispSpecAmpUnits ||
																															_prvAccelSpecAmpUnits != ampUnits.accelSpecAmpUnits ||
																															_prvUnitsTrans != ampUnits.transAmpUnits ||
																															_prvUnitsPath != ampUnits.pathAmpUnits;
			// A fresh array is returned each time, in the order displacement, velocity,
			// acceleration, which matches the order SetPreferences reads.
			unitModes = new enUnitMode[3];
			// The cast mirrors SetPreferences: item position 0, 1 or 2 becomes the enum value with
			// that number.
			unitModes[0] = (enUnitMode)comboUnitModeDisp.SelectedIndex;
			unitModes[1] = (enUnitMode)comboUnitModeVel.SelectedIndex;
			unitModes[2] = (enUnitMode)comboUnitModeAccel.SelectedIndex;
			autoPeakLoc = checkAutoPeakLocate.Checked;
			harmSpecCursor = checkHarmCursor.Checked;
			numHarmCursor = (int)nudNumHarmCur.Value;
			autoscale = checkAutoscale.Checked;
			syncCursors = checkSyncCursors.Checked;
			showLegend = checkLegend.Checked;
			limOrbitRevs = checkOrbitRevs.Checked;
			float revs;
			// Text that does not parse yields 1 revolution. The closing check only rejects bad
			// text while the limit box is checked, so unchecked boxes can carry any text here.
			if (float.TryParse(textOrbitRevs.Text, out revs))
				orbitRevs = revs;
			else
				orbitRevs = 1;
			limOrbitSpec = checkOrbitSpecLim.Checked;
			limTransSpec = false;
            wfrmTimeRevs = checkWfrmTimeRevs.Checked;
            specFreqOrders = checkSpecFreqOrders.Checked;
            specLogAmpl = checkSpecLogAmpl.Checked;
			specDecibelAmpl = checkSpecDecibel.Checked;
			// SelectedItem is null when nothing is selected, and the conversion's default branch
			// then gives 0.5.
			specRegionStepPerc = ConvertStepPercFromString( (string)comboStepPerc.SelectedItem );
        }

		/// <summary>
		/// Set by SetPreferences to false and by GetPreferences to the comparison result; nothing
		/// else in the class changes it.
		/// </summary>
		bool _ampUnitsChanged;
		/// <summary>
		/// Meaningful only after GetPreferences has run; before that it reports false.
		/// </summary>
		public bool AmplitudeUnitsChanged {
			get { return _ampUnitsChanged; }
		}

		/// <summary>
		/// Enables the harmonic count label and up-down only while the harmonic cursor box is
		/// checked.
		/// </summary>
		void checkHarmCursor_CheckedChanged(object sender, EventArgs e) {
			labelNumHarmCursor.Enabled = checkHarmCursor.Checked;
			nudNumHarmCur.Enabled = checkHarmCursor.Checked;
		}

		/// <summary>
		/// Leaving the box triggers validation, which beeps and puts focus back on bad text; the
		/// returned result is not used here.
		/// </summary>
		void textOrbitRevs_Leave(object sender, EventArgs e) {
			ValidateRevs();
		}

		/// <summary>
		/// Pressing Return validates the text right away, without waiting for the box to lose
		/// focus.
		/// </summary>
		void textOrbitRevs_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.Return)
				ValidateRevs();
		}

		/// <summary>
		/// Valid means the text parses as a float and exceeds 0.05: "0.1" passes, while "0.05",
		/// "-1" and "abc" fail. On failure the system beep plays and focus returns to the text box.
		/// </summary>
		private bool ValidateRevs() {
			bool valid = false;
			float revs;
			if (float.TryParse(textOrbitRevs.Text, out revs))
				if (revs > .05) valid = true;
			if (!valid) {
				SystemSounds.Beep.Play();
				textOrbitRevs.Focus();
			}
			return valid;
		}

		/// <summary>
		/// Runs on every close except an application-wide exit, including closes from the Cancel
		/// button. While the revolution limit is checked, text that fails ValidateRevs cancels the
		/// close. In acquisition mode the box is hidden, but its Checked value from SetPreferences
		/// still applies.
		/// </summary>
		void PlotSetupOptions_FormClosing(object sender, FormClosingEventArgs e) {
			if (e.CloseReason == CloseReason.ApplicationExitCall) return;
			if (checkOrbitRevs.Checked && !ValidateRevs()) e.Cancel = true;
		}

		/// <summary>
		/// The revolution text box is editable only while its limit box is checked.
		/// </summary>
		void checkOrbitRevs_CheckedChanged(object sender, EventArgs e) {
			textOrbitRevs.Enabled = checkOrbitRevs.Checked;
		}

		// Disable changing values via keyboard...
		void comboBox_KeyPress(object sender, KeyPressEventArgs e) {
			// Disabling selection of first letter of text for combos
			e.Handled = true;
		}

		/// <summary>
		/// Wired, together with the KeyPress handler above, to the displacement and velocity
		/// unit-mode combos in both layouts; the acceleration and step combos get only the draw
		/// handler.
		/// </summary>
		void comboBox_KeyDown(object sender, KeyEventArgs e) {
			// Disabling delete key feature for combos
			if (e.KeyCode == Keys.Delete)
				e.Handled = true;
		}

		// Draw Events
		private void comboBoxDropDownList_Draw(object sender, DrawItemEventArgs e) {
			// A direct cast throws for a sender that is not a ComboBox, so the null check guards
			// only against a null sender.
			ComboBox combo = (ComboBox)sender;
			if (combo == null) return;
			// DrawItem reports -1 when there is no item to draw, for example for the closed box
			// with nothing selected; then only the background and focus rectangle are painted.
			int index = e.Index >= 0 ? e.Index : -1;
			// The brush chosen here paints the item text: the system button-highlight brush for a
			// selected item, otherwise a new solid brush in the combo's fore colour.
			Brush brBack = ((e.State & DrawItemState.Selected) > 0) ? SystemBrushes.ButtonHighlight : new SolidBrush(combo.ForeColor);

			// Draw back color
			e.DrawBackground();
			// Draw drop-down item text
			if (index != -1)
				e.Graphics.DrawString(combo.Items[index].ToString(), e.Font, brBack, e.Bounds, StringFormat.GenericDefault);
			// Drawn last so the focus rectangle sits on top of the background and text.
			e.DrawFocusRectangle();
		}

        /// <summary>
        /// Maps the four combo strings to fractions, for example "75%" to 0.75. Null or any other
        /// text gives 0.5, the same value the reverse mapping falls back to.
        /// </summary>
        private double ConvertStepPercFromString( string str ) {
            switch( str ) {
                case "25%":
                    return 0.25;
                case "50%":
                    return 0.5;
                case "75%":
                    return 0.75;
                case "100%":
                    return 1.0;
                default:
                    return 0.5;
            }
        }

		/// <summary>
		/// Uses exact double equality, so 0.25, 0.5, 0.75 and 1.0 map to their strings, while
		/// something like 0.3 shows as "50%".
		/// </summary>
		private string ConverStepPercFromDouble( double d ) {
            switch( d ) {
                case 0.25:
                    return "25%";
                case 0.5:
                    return "50%";
                case 0.75:
                    return "75%";
                case 1.0:
                    return "100%";
                default:
                    return "50%";
            }
        }

        #region Dispose, InitializeComponents, InitializeComponentsTouchUI

        /// <summary>
        /// Disposes the designer component container when present; base.Dispose then disposes the
        /// form and the controls it holds.
        /// </summary>
        protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.checkAutoPeakLocate = new System.Windows.Forms.CheckBox();
			this.comboUnitModeDisp = new System.Windows.Forms.ComboBox();
			this.labelDisp = new System.Windows.Forms.Label();
			this.panelAmpUnitModes = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.comboUnitModeVel = new System.Windows.Forms.ComboBox();
			this.labelVel = new System.Windows.Forms.Label();
			this.panelGeneral = new System.Windows.Forms.Panel();
			this.label6 = new System.Windows.Forms.Label();
			this.checkAutoscale = new System.Windows.Forms.CheckBox();
			this.checkHarmCursor = new System.Windows.Forms.CheckBox();
			this.panelSpec = new System.Windows.Forms.Panel();
			this.label7 = new System.Windows.Forms.Label();
			this.labelNumHarmCursor = new System.Windows.Forms.Label();
			this.nudNumHarmCur = new System.Windows.Forms.NumericUpDown();
			this.panelOrbit = new System.Windows.Forms.Panel();
			this.label8 = new System.Windows.Forms.Label();
			this.checkOrbitRevs = new System.Windows.Forms.CheckBox();
			this.textOrbitRevs = new System.Windows.Forms.TextBox();
			this.checkOrbitSpecLim = new System.Windows.Forms.CheckBox();
			this.panelWfrm = new System.Windows.Forms.Panel();
			this.label10 = new System.Windows.Forms.Label();
			this.checkWfrmTimeRevs = new System.Windows.Forms.CheckBox();
			this.checkSpecFreqOrders = new System.Windows.Forms.CheckBox();
			this.checkSpecLogAmpl = new System.Windows.Forms.CheckBox();
			this.checkLegend = new System.Windows.Forms.CheckBox();
			this.dataGridAmpUnits = new System.Windows.Forms.DataGridView();
			this.SensorUnitsColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.WaveformColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.SpectrumColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.TransientColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.comboUnitModeAccel = new System.Windows.Forms.ComboBox();
			this.labelAccel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.labelStepPerc = new System.Windows.Forms.Label();
			this.comboStepPerc = new System.Windows.Forms.ComboBox();
			this.checkSyncCursors = new System.Windows.Forms.CheckBox();
			this.checkSpecDecibel = new System.Windows.Forms.CheckBox();
			this.panelAmpUnitModes.SuspendLayout();
			this.panelGeneral.SuspendLayout();
			this.panelSpec.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudNumHarmCur)).BeginInit();
			this.panelOrbit.SuspendLayout();
			this.panelWfrm.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridAmpUnits)).BeginInit();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Location = new System.Drawing.Point(215, 677);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = false;
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(296, 677);
			this.buttonCancel.Margin = new System.Windows.Forms.Padding(3, 3, 10, 3);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = false;
			// 
			// checkAutoPeakLocate
			// 
			this.checkAutoPeakLocate.AutoSize = true;
			this.checkAutoPeakLocate.Location = new System.Drawing.Point(17, 390);
			this.checkAutoPeakLocate.Name = "checkAutoPeakLocate";
			this.checkAutoPeakLocate.Size = new System.Drawing.Size(205, 17);
			this.checkAutoPeakLocate.TabIndex = 4;
			this.checkAutoPeakLocate.Text = "Automatically Locate Spectrum Peaks";
			this.checkAutoPeakLocate.UseVisualStyleBackColor = true;
			// 
			// comboUnitModeDisp
			// 
			this.comboUnitModeDisp.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboUnitModeDisp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboUnitModeDisp.FormattingEnabled = true;
			this.comboUnitModeDisp.Items.AddRange(new object[] {
			"RMS",
			"Pk",
			"Pk-Pk"});
			this.comboUnitModeDisp.Location = new System.Drawing.Point(296, 589);
			this.comboUnitModeDisp.Name = "comboUnitModeDisp";
			this.comboUnitModeDisp.Size = new System.Drawing.Size(75, 21);
			this.comboUnitModeDisp.TabIndex = 5;
            this.comboUnitModeDisp.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
            this.comboUnitModeDisp.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
            this.comboUnitModeDisp.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBox_KeyPress);
			// 
			// labelDisp
			// 
			this.labelDisp.AutoSize = true;
			this.labelDisp.Location = new System.Drawing.Point(13, 592);
			this.labelDisp.Name = "labelDisp";
			this.labelDisp.Size = new System.Drawing.Size(74, 13);
			this.labelDisp.TabIndex = 6;
			this.labelDisp.Text = "Displacement:";
			// 
			// panelAmpUnitModes
			// 
			this.panelAmpUnitModes.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panelAmpUnitModes.Controls.Add(this.label4);
			this.panelAmpUnitModes.Location = new System.Drawing.Point(9, 556);
			this.panelAmpUnitModes.Name = "panelAmpUnitModes";
			this.panelAmpUnitModes.Size = new System.Drawing.Size(362, 23);
			this.panelAmpUnitModes.TabIndex = 76;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label4.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label4.Location = new System.Drawing.Point(3, 5);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(130, 13);
			this.label4.TabIndex = 57;
			this.label4.Text = "Amplitude Unit Modes";
			// 
			// comboUnitModeVel
			// 
			this.comboUnitModeVel.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboUnitModeVel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboUnitModeVel.FormattingEnabled = true;
			this.comboUnitModeVel.Items.AddRange(new object[] {
			"RMS",
			"Pk",
			"Pk-Pk"});
			this.comboUnitModeVel.Location = new System.Drawing.Point(296, 615);
			this.comboUnitModeVel.Name = "comboUnitModeVel";
			this.comboUnitModeVel.Size = new System.Drawing.Size(75, 21);
			this.comboUnitModeVel.TabIndex = 77;
            this.comboUnitModeVel.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
            this.comboUnitModeVel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
            this.comboUnitModeVel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBox_KeyPress);
			// 
			// labelVel
			// 
			this.labelVel.AutoSize = true;
			this.labelVel.Location = new System.Drawing.Point(13, 618);
			this.labelVel.Name = "labelVel";
			this.labelVel.Size = new System.Drawing.Size(47, 13);
			this.labelVel.TabIndex = 78;
			this.labelVel.Text = "Velocity:";
			// 
			// panelGeneral
			// 
			this.panelGeneral.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panelGeneral.Controls.Add(this.label6);
			this.panelGeneral.Location = new System.Drawing.Point(11, 8);
			this.panelGeneral.Name = "panelGeneral";
			this.panelGeneral.Size = new System.Drawing.Size(360, 23);
			this.panelGeneral.TabIndex = 79;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label6.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label6.Location = new System.Drawing.Point(3, 5);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(124, 13);
			this.label6.TabIndex = 57;
			this.label6.Text = "General Plot Options";
			// 
			// checkAutoscale
			// 
			this.checkAutoscale.AutoSize = true;
			this.checkAutoscale.Location = new System.Drawing.Point(17, 125);
			this.checkAutoscale.Name = "checkAutoscale";
			this.checkAutoscale.Size = new System.Drawing.Size(203, 17);
			this.checkAutoscale.TabIndex = 80;
			this.checkAutoscale.Text = "Autoscale Across Plots of Same Type";
			this.checkAutoscale.UseVisualStyleBackColor = true;
			// 
			// checkHarmCursor
			// 
			this.checkHarmCursor.AutoSize = true;
			this.checkHarmCursor.Location = new System.Drawing.Point(17, 414);
			this.checkHarmCursor.Name = "checkHarmCursor";
			this.checkHarmCursor.Size = new System.Drawing.Size(193, 17);
			this.checkHarmCursor.TabIndex = 81;
			this.checkHarmCursor.Text = "Harmonic Cursor for Spectrum Plots";
			this.checkHarmCursor.UseVisualStyleBackColor = true;
			this.checkHarmCursor.CheckedChanged += new System.EventHandler(this.checkHarmCursor_CheckedChanged);
			// 
			// panelSpec
			// 
			this.panelSpec.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panelSpec.Controls.Add(this.label7);
			this.panelSpec.Location = new System.Drawing.Point(11, 284);
			this.panelSpec.Name = "panelSpec";
			this.panelSpec.Size = new System.Drawing.Size(360, 23);
			this.panelSpec.TabIndex = 82;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label7.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label7.Location = new System.Drawing.Point(3, 5);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(133, 13);
			this.label7.TabIndex = 57;
			this.label7.Text = "Spectrum Plot Options";
			// 
			// labelNumHarmCursor
			// 
			this.labelNumHarmCursor.AutoSize = true;
			this.labelNumHarmCursor.Location = new System.Drawing.Point(43, 437);
			this.labelNumHarmCursor.Name = "labelNumHarmCursor";
			this.labelNumHarmCursor.Size = new System.Drawing.Size(161, 13);
			this.labelNumHarmCursor.TabIndex = 83;
			this.labelNumHarmCursor.Text = "Number of Harmonics to Display:";
			this.labelNumHarmCursor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// nudNumHarmCur
			// 
			this.nudNumHarmCur.Location = new System.Drawing.Point(296, 435);
			this.nudNumHarmCur.Maximum = new decimal(new int[] {
			50,
			0,
			0,
			0});
			this.nudNumHarmCur.Minimum = new decimal(new int[] {
			2,
			0,
			0,
			0});
			this.nudNumHarmCur.Name = "nudNumHarmCur";
			this.nudNumHarmCur.Size = new System.Drawing.Size(75, 20);
			this.nudNumHarmCur.TabIndex = 84;
			this.nudNumHarmCur.Value = new decimal(new int[] {
			2,
			0,
			0,
			0});
			// 
			// panelOrbit
			// 
			this.panelOrbit.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panelOrbit.Controls.Add(this.label8);
			this.panelOrbit.Location = new System.Drawing.Point(9, 465);
			this.panelOrbit.Name = "panelOrbit";
			this.panelOrbit.Size = new System.Drawing.Size(362, 23);
			this.panelOrbit.TabIndex = 84;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label8.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label8.Location = new System.Drawing.Point(3, 5);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(107, 13);
			this.label8.TabIndex = 57;
			this.label8.Text = "Orbit Plot Options";
			// 
			// checkOrbitRevs
			// 
			this.checkOrbitRevs.AutoSize = true;
			this.checkOrbitRevs.Location = new System.Drawing.Point(15, 523);
			this.checkOrbitRevs.Name = "checkOrbitRevs";
			this.checkOrbitRevs.Size = new System.Drawing.Size(186, 17);
			this.checkOrbitRevs.TabIndex = 83;
			this.checkOrbitRevs.Text = "Number of Displayed Revolutions:";
			this.checkOrbitRevs.UseVisualStyleBackColor = true;
			this.checkOrbitRevs.CheckedChanged += new System.EventHandler(this.checkOrbitRevs_CheckedChanged);
			// 
			// textOrbitRevs
			// 
			this.textOrbitRevs.Location = new System.Drawing.Point(296, 521);
			this.textOrbitRevs.Name = "textOrbitRevs";
			this.textOrbitRevs.Size = new System.Drawing.Size(75, 20);
			this.textOrbitRevs.TabIndex = 85;
			this.textOrbitRevs.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textOrbitRevs_KeyDown);
			this.textOrbitRevs.Leave += new System.EventHandler(this.textOrbitRevs_Leave);
			// 
			// checkOrbitSpecLim
			// 
			this.checkOrbitSpecLim.AutoSize = true;
			this.checkOrbitSpecLim.Location = new System.Drawing.Point(15, 499);
			this.checkOrbitSpecLim.Name = "checkOrbitSpecLim";
			this.checkOrbitSpecLim.Size = new System.Drawing.Size(172, 17);
			this.checkOrbitSpecLim.TabIndex = 86;
			this.checkOrbitSpecLim.Text = "Limit Display to Spectrum Span";
			this.checkOrbitSpecLim.UseVisualStyleBackColor = true;
			// 
			// panelWfrm
			// 
			this.panelWfrm.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panelWfrm.Controls.Add(this.label10);
			this.panelWfrm.Location = new System.Drawing.Point(11, 200);
			this.panelWfrm.Name = "panelWfrm";
			this.panelWfrm.Size = new System.Drawing.Size(360, 23);
			this.panelWfrm.TabIndex = 89;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label10.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label10.Location = new System.Drawing.Point(3, 5);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(137, 13);
			this.label10.TabIndex = 57;
			this.label10.Text = "Waveform Plot Options";
			// 
			// checkWfrmTimeRevs
			// 
			this.checkWfrmTimeRevs.AutoSize = true;
			this.checkWfrmTimeRevs.Location = new System.Drawing.Point(17, 236);
			this.checkWfrmTimeRevs.Name = "checkWfrmTimeRevs";
			this.checkWfrmTimeRevs.Size = new System.Drawing.Size(223, 17);
			this.checkWfrmTimeRevs.TabIndex = 88;
			this.checkWfrmTimeRevs.Text = "Show Time in Revolutions When Possible";
			this.checkWfrmTimeRevs.UseVisualStyleBackColor = true;
			// 
			// checkSpecFreqOrders
			// 
			this.checkSpecFreqOrders.AutoSize = true;
			this.checkSpecFreqOrders.Location = new System.Drawing.Point(17, 318);
			this.checkSpecFreqOrders.Name = "checkSpecFreqOrders";
			this.checkSpecFreqOrders.Size = new System.Drawing.Size(225, 17);
			this.checkSpecFreqOrders.TabIndex = 90;
			this.checkSpecFreqOrders.Text = "Show Frequency in Orders When Possible";
			this.checkSpecFreqOrders.UseVisualStyleBackColor = true;
			// 
			// checkSpecLogAmpl
			// 
			this.checkSpecLogAmpl.AutoSize = true;
			this.checkSpecLogAmpl.Location = new System.Drawing.Point(17, 366);
			this.checkSpecLogAmpl.Name = "checkSpecLogAmpl";
			this.checkSpecLogAmpl.Size = new System.Drawing.Size(135, 17);
			this.checkSpecLogAmpl.TabIndex = 91;
			this.checkSpecLogAmpl.Text = "Show Log of Amplitude";
			this.checkSpecLogAmpl.UseVisualStyleBackColor = true;
			// 
			// checkLegend
			// 
			this.checkLegend.AutoSize = true;
			this.checkLegend.Location = new System.Drawing.Point(17, 171);
			this.checkLegend.Name = "checkLegend";
			this.checkLegend.Size = new System.Drawing.Size(238, 17);
			this.checkLegend.TabIndex = 92;
			this.checkLegend.Text = "Show Legend When Overlay Data is Present";
			this.checkLegend.UseVisualStyleBackColor = true;
			// 
			// dataGridAmpUnits
			// 
			this.dataGridAmpUnits.AllowUserToAddRows = false;
			this.dataGridAmpUnits.AllowUserToDeleteRows = false;
			this.dataGridAmpUnits.AllowUserToResizeColumns = false;
			this.dataGridAmpUnits.AllowUserToResizeRows = false;
			this.dataGridAmpUnits.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
			this.dataGridAmpUnits.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGridAmpUnits.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridAmpUnits.Location = new System.Drawing.Point(11, 50);
			this.dataGridAmpUnits.Name = "dataGridAmpUnits";
			this.dataGridAmpUnits.RowHeadersVisible = false;
			this.dataGridAmpUnits.Size = new System.Drawing.Size(360, 69);
			this.dataGridAmpUnits.TabIndex = 95;
			// 
			// SensorUnitsColumn
			// 
			this.SensorUnitsColumn.HeaderText = "Sensor";
			this.SensorUnitsColumn.Name = "SensorUnitsColumn";
			this.SensorUnitsColumn.ReadOnly = true;
			this.SensorUnitsColumn.Width = 89;
			// 
			// WaveformColumn
			// 
			this.WaveformColumn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.WaveformColumn.HeaderText = "Waveform";
			this.WaveformColumn.Items.AddRange(new object[] {
			"Displacement",
			"Velocity",
			"Acceleration"});
			this.WaveformColumn.Name = "WaveformColumn";
			this.WaveformColumn.Width = 89;
			// 
			// SpectrumColumn
			// 
			this.SpectrumColumn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.SpectrumColumn.HeaderText = "Spectrum";
			this.SpectrumColumn.Items.AddRange(new object[] {
			"Displacement",
			"Velocity",
			"Acceleration"});
			this.SpectrumColumn.Name = "SpectrumColumn";
			this.SpectrumColumn.Width = 89;
			// 
			// TransientColumn
			// 
			this.TransientColumn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.TransientColumn.HeaderText = "Transient";
			this.TransientColumn.Items.AddRange(new object[] {
			"Displacement",
			"Velocity",
			"Acceleration"});
			this.TransientColumn.Name = "TransientColumn";
			this.TransientColumn.Width = 89;
			// 
			// comboUnitModeAccel
			// 
			this.comboUnitModeAccel.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboUnitModeAccel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboUnitModeAccel.FormattingEnabled = true;
			this.comboUnitModeAccel.Items.AddRange(new object[] {
			"RMS",
			"Pk",
			"Pk-Pk"});
			this.comboUnitModeAccel.Location = new System.Drawing.Point(296, 641);
			this.comboUnitModeAccel.Name = "comboUnitModeAccel";
			this.comboUnitModeAccel.Size = new System.Drawing.Size(75, 21);
			this.comboUnitModeAccel.TabIndex = 96;
            this.comboUnitModeAccel.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
			// 
			// labelAccel
			// 
			this.labelAccel.AutoSize = true;
			this.labelAccel.Location = new System.Drawing.Point(13, 644);
			this.labelAccel.Name = "labelAccel";
			this.labelAccel.Size = new System.Drawing.Size(69, 13);
			this.labelAccel.TabIndex = 97;
			this.labelAccel.Text = "Acceleration:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(152, 34);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(68, 13);
			this.label1.TabIndex = 98;
			this.label1.Text = "Display Units";
			// 
			// labelStepPerc
			// 
			this.labelStepPerc.AutoSize = true;
			this.labelStepPerc.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelStepPerc.Location = new System.Drawing.Point(14, 258);
			this.labelStepPerc.Name = "labelStepPerc";
			this.labelStepPerc.Size = new System.Drawing.Size(175, 13);
			this.labelStepPerc.TabIndex = 99;
			this.labelStepPerc.Text = "Spectrum Region Step Percentage:";
			// 
			// comboStepPerc
			// 
			this.comboStepPerc.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboStepPerc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboStepPerc.FormattingEnabled = true;
			this.comboStepPerc.Items.AddRange(new object[] {
			"25%",
			"50%",
			"75%",
			"100%"});
			this.comboStepPerc.Location = new System.Drawing.Point(296, 255);
			this.comboStepPerc.Name = "comboStepPerc";
			this.comboStepPerc.Size = new System.Drawing.Size(75, 21);
			this.comboStepPerc.TabIndex = 100;
			this.comboStepPerc.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
			// 
			// checkSyncCursors
			// 
			this.checkSyncCursors.AutoSize = true;
			this.checkSyncCursors.Location = new System.Drawing.Point(17, 148);
			this.checkSyncCursors.Name = "checkSyncCursors";
			this.checkSyncCursors.Size = new System.Drawing.Size(287, 17);
			this.checkSyncCursors.TabIndex = 101;
			this.checkSyncCursors.Text = "Synchronize Cursors Across Plots with Compatible Units";
			this.checkSyncCursors.UseVisualStyleBackColor = true;
			// 
			// checkSpecDecibel
			// 
			this.checkSpecDecibel.AutoSize = true;
			this.checkSpecDecibel.Location = new System.Drawing.Point(17, 342);
			this.checkSpecDecibel.Name = "checkSpecDecibel";
			this.checkSpecDecibel.Size = new System.Drawing.Size(157, 17);
			this.checkSpecDecibel.TabIndex = 102;
			this.checkSpecDecibel.Text = "Show Amplitude in Decibels";
			this.checkSpecDecibel.UseVisualStyleBackColor = true;
			// 
			// PlotSetupOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(383, 708);
			this.ControlBox = false;
			this.Controls.Add(this.checkSpecDecibel);
			this.Controls.Add(this.checkSyncCursors);
			this.Controls.Add(this.comboStepPerc);
			this.Controls.Add(this.labelStepPerc);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labelAccel);
			this.Controls.Add(this.dataGridAmpUnits);
			this.Controls.Add(this.comboUnitModeAccel);
			this.Controls.Add(this.checkLegend);
			this.Controls.Add(this.checkSpecLogAmpl);
			this.Controls.Add(this.checkSpecFreqOrders);
			this.Controls.Add(this.panelWfrm);
			this.Controls.Add(this.checkWfrmTimeRevs);
			this.Controls.Add(this.checkOrbitSpecLim);
			this.Controls.Add(this.textOrbitRevs);
			this.Controls.Add(this.panelOrbit);
			this.Controls.Add(this.checkOrbitRevs);
			this.Controls.Add(this.nudNumHarmCur);
			this.Controls.Add(this.panelSpec);
			this.Controls.Add(this.labelNumHarmCursor);
			this.Controls.Add(this.checkHarmCursor);
			this.Controls.Add(this.checkAutoscale);
			this.Controls.Add(this.panelGeneral);
			this.Controls.Add(this.comboUnitModeVel);
			this.Controls.Add(this.labelVel);
			this.Controls.Add(this.panelAmpUnitModes);
			this.Controls.Add(this.comboUnitModeDisp);
			this.Controls.Add(this.labelDisp);
			this.Controls.Add(this.checkAutoPeakLocate);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "PlotSetupOptions";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Plot Options";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PlotSetupOptions_FormClosing);
			this.panelAmpUnitModes.ResumeLayout(false);
			this.panelAmpUnitModes.PerformLayout();
			this.panelGeneral.ResumeLayout(false);
			this.panelGeneral.PerformLayout();
			this.panelSpec.ResumeLayout(false);
			this.panelSpec.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudNumHarmCur)).EndInit();
			this.panelOrbit.ResumeLayout(false);
			this.panelOrbit.PerformLayout();
			this.panelWfrm.ResumeLayout(false);
			this.panelWfrm.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridAmpUnits)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Container for designer components that need disposal; neither initializer here assigns
		/// it, so it stays null.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.CheckBox checkAutoPeakLocate;
		private System.Windows.Forms.ComboBox comboUnitModeDisp;
		private System.Windows.Forms.Label labelDisp;
		private System.Windows.Forms.Panel panelAmpUnitModes;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.ComboBox comboUnitModeVel;
		private System.Windows.Forms.Label labelVel;
		private System.Windows.Forms.Panel panelGeneral;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.CheckBox checkAutoscale;
		private System.Windows.Forms.CheckBox checkHarmCursor;
		private System.Windows.Forms.Label labelNumHarmCursor;
		private System.Windows.Forms.Panel panelSpec;
		private System.Windows.Forms.Label label7;
		/// <summary>
		/// Both layouts limit the harmonic count to 2 through 50 and start it at 2.
		/// </summary>
		private System.Windows.Forms.NumericUpDown nudNumHarmCur;
		private System.Windows.Forms.Panel panelOrbit;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.CheckBox checkOrbitRevs;
		/// <summary>
		/// Holds the orbit revolution count as free text; ValidateRevs and GetPreferences parse it
		/// with float.TryParse.
		/// </summary>
		private System.Windows.Forms.TextBox textOrbitRevs;
		private System.Windows.Forms.CheckBox checkOrbitSpecLim;
		private System.Windows.Forms.Panel panelWfrm;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.CheckBox checkWfrmTimeRevs;
		private System.Windows.Forms.CheckBox checkSpecFreqOrders;
		private System.Windows.Forms.CheckBox checkSpecLogAmpl;
		private System.Windows.Forms.CheckBox checkLegend;
		/// <summary>
		/// Cells are addressed as Rows[row].Cells[column] with row 0 Displacement, row 1
		/// Acceleration, and columns 0 to 3 in the order the constructor adds them.
		/// </summary>
		private System.Windows.Forms.DataGridView dataGridAmpUnits;
		/// <summary>
		/// The column objects are created by the designers but joined to the grid only in the
		/// constructor; the Transient column is left out in acquisition mode.
		/// </summary>
		private System.Windows.Forms.DataGridViewTextBoxColumn SensorUnitsColumn;
		private System.Windows.Forms.DataGridViewComboBoxColumn WaveformColumn;
		private System.Windows.Forms.DataGridViewComboBoxColumn SpectrumColumn;
		private System.Windows.Forms.DataGridViewComboBoxColumn TransientColumn;
		private System.Windows.Forms.ComboBox comboUnitModeAccel;
		private System.Windows.Forms.Label labelAccel;
		private System.Windows.Forms.Label label1;
        /// <summary>
        /// The accordion fields are created only by InitializeComponentTouchUI and stay null in the
        /// classic layout, which is why the constructor reaches them only under touchUIMode.
        /// </summary>
        private DevExpress.XtraBars.Navigation.AccordionControl accordionControl1;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer accordionContentContainer1;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlElement1;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlElement2;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer accordionContentContainer2;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlElement3;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer accordionContentContainer3;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer accordionContentContainer4;
        private DevExpress.XtraBars.Navigation.AccordionContentContainer accordionContentContainer5;
        /// <summary>
        /// Element 4 carries the orbit container; the constructor removes it from the accordion in
        /// touch acquisition mode.
        /// </summary>
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlElement4;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlElement5;
		private System.Windows.Forms.Label labelStepPerc;
		private System.Windows.Forms.ComboBox comboStepPerc;
		private System.Windows.Forms.CheckBox checkSyncCursors;
		private System.Windows.Forms.CheckBox checkSpecDecibel;

        /// <summary>
        /// Creates the same controls as InitializeComponent with larger fonts, but groups them into
        /// five accordion content containers instead of placing them on the form. The coloured
        /// section-header panels are still created and added to the form but kept hidden, because
        /// the accordion element captions take their place.
        /// </summary>
        private void InitializeComponentTouchUI() {
			// One cell style, a 14.25-point font, is shared by all four grid columns.
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.checkAutoPeakLocate = new System.Windows.Forms.CheckBox();
			this.comboUnitModeDisp = new System.Windows.Forms.ComboBox();
			this.labelDisp = new System.Windows.Forms.Label();
			this.panelAmpUnitModes = new System.Windows.Forms.Panel();
			this.label4 = new System.Windows.Forms.Label();
			this.comboUnitModeVel = new System.Windows.Forms.ComboBox();
			this.labelVel = new System.Windows.Forms.Label();
			this.panelGeneral = new System.Windows.Forms.Panel();
			this.label6 = new System.Windows.Forms.Label();
			this.checkAutoscale = new System.Windows.Forms.CheckBox();
			this.checkHarmCursor = new System.Windows.Forms.CheckBox();
			this.panelSpec = new System.Windows.Forms.Panel();
			this.label7 = new System.Windows.Forms.Label();
			this.labelNumHarmCursor = new System.Windows.Forms.Label();
			this.nudNumHarmCur = new System.Windows.Forms.NumericUpDown();
			this.panelOrbit = new System.Windows.Forms.Panel();
			this.label8 = new System.Windows.Forms.Label();
			this.checkOrbitRevs = new System.Windows.Forms.CheckBox();
			this.textOrbitRevs = new System.Windows.Forms.TextBox();
			this.checkOrbitSpecLim = new System.Windows.Forms.CheckBox();
			this.panelWfrm = new System.Windows.Forms.Panel();
			this.label10 = new System.Windows.Forms.Label();
			this.checkWfrmTimeRevs = new System.Windows.Forms.CheckBox();
			this.checkSpecFreqOrders = new System.Windows.Forms.CheckBox();
			this.checkSpecLogAmpl = new System.Windows.Forms.CheckBox();
			this.checkLegend = new System.Windows.Forms.CheckBox();
			this.dataGridAmpUnits = new System.Windows.Forms.DataGridView();
			this.SensorUnitsColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.WaveformColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.SpectrumColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.TransientColumn = new System.Windows.Forms.DataGridViewComboBoxColumn();
			this.comboUnitModeAccel = new System.Windows.Forms.ComboBox();
			this.labelAccel = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.labelStepPerc = new System.Windows.Forms.Label();
			this.comboStepPerc = new System.Windows.Forms.ComboBox();
			this.checkSyncCursors = new System.Windows.Forms.CheckBox();
			this.checkSpecDecibel = new System.Windows.Forms.CheckBox();
			// The accordion control, its five containers and its five elements are built here and
			// linked further down: each element points at one container.
			this.accordionControl1 = new DevExpress.XtraBars.Navigation.AccordionControl();
			this.accordionContentContainer1 = new DevExpress.XtraBars.Navigation.AccordionContentContainer();
			this.accordionContentContainer2 = new DevExpress.XtraBars.Navigation.AccordionContentContainer();
			this.accordionContentContainer3 = new DevExpress.XtraBars.Navigation.AccordionContentContainer();
			this.accordionContentContainer4 = new DevExpress.XtraBars.Navigation.AccordionContentContainer();
			this.accordionContentContainer5 = new DevExpress.XtraBars.Navigation.AccordionContentContainer();
			this.accordionControlElement1 = new DevExpress.XtraBars.Navigation.AccordionControlElement();
			this.accordionControlElement2 = new DevExpress.XtraBars.Navigation.AccordionControlElement();
			this.accordionControlElement3 = new DevExpress.XtraBars.Navigation.AccordionControlElement();
			this.accordionControlElement4 = new DevExpress.XtraBars.Navigation.AccordionControlElement();
			this.accordionControlElement5 = new DevExpress.XtraBars.Navigation.AccordionControlElement();
			this.panelAmpUnitModes.SuspendLayout();
			this.panelGeneral.SuspendLayout();
			this.panelSpec.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudNumHarmCur)).BeginInit();
			this.panelOrbit.SuspendLayout();
			this.panelWfrm.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridAmpUnits)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.accordionControl1)).BeginInit();
			// Layout stays suspended until the last lines, so none of the positions set in between
			// cause an intermediate layout pass.
			this.accordionControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			// The buttons sit at y 489, just under the 489-high accordion; with their height of 50
			// they end at 539 in the 551-high client area, a 12-pixel margin.
			this.buttonOK.Location = new System.Drawing.Point(470, 489);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(149, 50);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			this.buttonOK.UseVisualStyleBackColor = false;
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			// Bottom-and-right anchoring keeps the buttons in the form's lower-right corner, so
			// the constructor does not move them in this layout.
			this.buttonCancel.Location = new System.Drawing.Point(625, 489);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(149, 50);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = false;
			// 
			// checkAutoPeakLocate
			// 
			this.checkAutoPeakLocate.AutoSize = true;
			this.checkAutoPeakLocate.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.checkAutoPeakLocate.Location = new System.Drawing.Point(11, 108);
			this.checkAutoPeakLocate.Name = "checkAutoPeakLocate";
			this.checkAutoPeakLocate.Size = new System.Drawing.Size(343, 29);
			this.checkAutoPeakLocate.TabIndex = 4;
			this.checkAutoPeakLocate.Text = "Automatically Locate Spectrum Peaks";
			this.checkAutoPeakLocate.UseVisualStyleBackColor = true;
			// 
			// comboUnitModeDisp
			// 
			this.comboUnitModeDisp.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboUnitModeDisp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboUnitModeDisp.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.comboUnitModeDisp.FormattingEnabled = true;
			this.comboUnitModeDisp.Items.AddRange(new object[] {
			"RMS",
			"Pk",
			"Pk-Pk"});
			// Coordinates here are relative to the unit-mode container, not to the form.
			this.comboUnitModeDisp.Location = new System.Drawing.Point(371, 2);
			this.comboUnitModeDisp.Name = "comboUnitModeDisp";
			this.comboUnitModeDisp.Size = new System.Drawing.Size(117, 34);
			this.comboUnitModeDisp.TabIndex = 5;
            this.comboUnitModeDisp.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
            this.comboUnitModeDisp.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
            this.comboUnitModeDisp.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBox_KeyPress);
			// 
			// labelDisp
			// 
			this.labelDisp.AutoSize = true;
			this.labelDisp.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.labelDisp.Location = new System.Drawing.Point(6, 11);
			this.labelDisp.Name = "labelDisp";
			this.labelDisp.Size = new System.Drawing.Size(130, 25);
			this.labelDisp.TabIndex = 6;
			this.labelDisp.Text = "Displacement:";
			// 
			// panelAmpUnitModes
			// 
			this.panelAmpUnitModes.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panelAmpUnitModes.Controls.Add(this.label4);
			this.panelAmpUnitModes.Location = new System.Drawing.Point(11, 689);
			this.panelAmpUnitModes.Name = "panelAmpUnitModes";
			this.panelAmpUnitModes.Size = new System.Drawing.Size(763, 40);
			this.panelAmpUnitModes.TabIndex = 76;
			// Hidden in the touch layout; the accordion element captions serve as section headings
			// instead.
			this.panelAmpUnitModes.Visible = false;
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold);
			this.label4.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label4.Location = new System.Drawing.Point(3, 5);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(213, 25);
			this.label4.TabIndex = 57;
			this.label4.Text = "Amplitude Unit Modes";
			// 
			// comboUnitModeVel
			// 
			this.comboUnitModeVel.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboUnitModeVel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboUnitModeVel.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.comboUnitModeVel.FormattingEnabled = true;
			this.comboUnitModeVel.Items.AddRange(new object[] {
			"RMS",
			"Pk",
			"Pk-Pk"});
			this.comboUnitModeVel.Location = new System.Drawing.Point(371, 41);
			this.comboUnitModeVel.Name = "comboUnitModeVel";
			this.comboUnitModeVel.Size = new System.Drawing.Size(117, 34);
			this.comboUnitModeVel.TabIndex = 77;
            this.comboUnitModeVel.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
            this.comboUnitModeVel.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBox_KeyDown);
            this.comboUnitModeVel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBox_KeyPress);
			// 
			// labelVel
			// 
			this.labelVel.AutoSize = true;
			this.labelVel.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.labelVel.Location = new System.Drawing.Point(7, 44);
			this.labelVel.Name = "labelVel";
			this.labelVel.Size = new System.Drawing.Size(82, 25);
			this.labelVel.TabIndex = 78;
			this.labelVel.Text = "Velocity:";
			// 
			// panelGeneral
			// 
			this.panelGeneral.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panelGeneral.Controls.Add(this.label6);
			this.panelGeneral.Location = new System.Drawing.Point(11, 8);
			this.panelGeneral.Name = "panelGeneral";
			this.panelGeneral.Size = new System.Drawing.Size(763, 40);
			this.panelGeneral.TabIndex = 79;
			// Hidden for the same reason as the unit-mode header panel.
			this.panelGeneral.Visible = false;
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold);
			this.label6.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label6.Location = new System.Drawing.Point(3, 5);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(197, 25);
			this.label6.TabIndex = 57;
			this.label6.Text = "General Plot Options";
			// 
			// checkAutoscale
			// 
			this.checkAutoscale.AutoSize = true;
			this.checkAutoscale.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			// Positioned inside the general container below the grid caption area, not on the
			// form.
			this.checkAutoscale.Location = new System.Drawing.Point(5, 154);
			this.checkAutoscale.Name = "checkAutoscale";
			this.checkAutoscale.Size = new System.Drawing.Size(336, 29);
			this.checkAutoscale.TabIndex = 80;
			this.checkAutoscale.Text = "Autoscale Across Plots of Same Type";
			this.checkAutoscale.UseVisualStyleBackColor = true;
			// 
			// checkHarmCursor
			// 
			this.checkHarmCursor.AutoSize = true;
			this.checkHarmCursor.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.checkHarmCursor.Location = new System.Drawing.Point(11, 143);
			this.checkHarmCursor.Name = "checkHarmCursor";
			this.checkHarmCursor.Size = new System.Drawing.Size(334, 29);
			this.checkHarmCursor.TabIndex = 81;
			this.checkHarmCursor.Text = "Harmonic Cursor for Spectrum Plots";
			this.checkHarmCursor.UseVisualStyleBackColor = true;
			this.checkHarmCursor.CheckedChanged += new System.EventHandler(this.checkHarmCursor_CheckedChanged);
			// 
			// panelSpec
			// 
			this.panelSpec.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panelSpec.Controls.Add(this.label7);
			this.panelSpec.Location = new System.Drawing.Point(11, 355);
			this.panelSpec.Name = "panelSpec";
			this.panelSpec.Size = new System.Drawing.Size(763, 40);
			this.panelSpec.TabIndex = 82;
			// Spectrum header panel, hidden like the others in this layout.
			this.panelSpec.Visible = false;
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold);
			this.label7.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label7.Location = new System.Drawing.Point(3, 5);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(214, 25);
			this.label7.TabIndex = 57;
			this.label7.Text = "Spectrum Plot Options";
			// 
			// labelNumHarmCursor
			// 
			this.labelNumHarmCursor.AutoSize = true;
			this.labelNumHarmCursor.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.labelNumHarmCursor.Location = new System.Drawing.Point(55, 178);
			this.labelNumHarmCursor.Name = "labelNumHarmCursor";
			this.labelNumHarmCursor.Size = new System.Drawing.Size(290, 25);
			this.labelNumHarmCursor.TabIndex = 83;
			this.labelNumHarmCursor.Text = "Number of Harmonics to Display:";
			this.labelNumHarmCursor.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// nudNumHarmCur
			// 
			this.nudNumHarmCur.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			// Same 2-to-50 range and start value of 2 as the classic layout.
			this.nudNumHarmCur.Location = new System.Drawing.Point(373, 174);
			this.nudNumHarmCur.Maximum = new decimal(new int[] {
			50,
			0,
			0,
			0});
			this.nudNumHarmCur.Minimum = new decimal(new int[] {
			2,
			0,
			0,
			0});
			this.nudNumHarmCur.Name = "nudNumHarmCur";
			this.nudNumHarmCur.Size = new System.Drawing.Size(117, 33);
			this.nudNumHarmCur.TabIndex = 84;
			this.nudNumHarmCur.Value = new decimal(new int[] {
			2,
			0,
			0,
			0});
			// 
			// panelOrbit
			// 
			this.panelOrbit.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panelOrbit.Controls.Add(this.label8);
			this.panelOrbit.Location = new System.Drawing.Point(11, 571);
			this.panelOrbit.Name = "panelOrbit";
			this.panelOrbit.Size = new System.Drawing.Size(763, 40);
			this.panelOrbit.TabIndex = 84;
			// Orbit header panel, hidden like the others in this layout.
			this.panelOrbit.Visible = false;
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold);
			this.label8.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label8.Location = new System.Drawing.Point(3, 5);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(174, 25);
			this.label8.TabIndex = 57;
			this.label8.Text = "Orbit Plot Options";
			// 
			// checkOrbitRevs
			// 
			this.checkOrbitRevs.AutoSize = true;
			this.checkOrbitRevs.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.checkOrbitRevs.Location = new System.Drawing.Point(11, 38);
			this.checkOrbitRevs.Name = "checkOrbitRevs";
			this.checkOrbitRevs.Size = new System.Drawing.Size(315, 29);
			this.checkOrbitRevs.TabIndex = 83;
			this.checkOrbitRevs.Text = "Number of Displayed Revolutions:";
			this.checkOrbitRevs.UseVisualStyleBackColor = true;
			this.checkOrbitRevs.CheckedChanged += new System.EventHandler(this.checkOrbitRevs_CheckedChanged);
			// 
			// textOrbitRevs
			// 
			this.textOrbitRevs.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			// The revolution text box keeps the same Leave and KeyDown validation hookup as in the
			// classic layout.
			this.textOrbitRevs.Location = new System.Drawing.Point(373, 36);
			this.textOrbitRevs.Name = "textOrbitRevs";
			this.textOrbitRevs.Size = new System.Drawing.Size(117, 33);
			this.textOrbitRevs.TabIndex = 85;
			this.textOrbitRevs.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textOrbitRevs_KeyDown);
			this.textOrbitRevs.Leave += new System.EventHandler(this.textOrbitRevs_Leave);
			// 
			// checkOrbitSpecLim
			// 
			this.checkOrbitSpecLim.AutoSize = true;
			this.checkOrbitSpecLim.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.checkOrbitSpecLim.Location = new System.Drawing.Point(11, 3);
			this.checkOrbitSpecLim.Name = "checkOrbitSpecLim";
			this.checkOrbitSpecLim.Size = new System.Drawing.Size(292, 29);
			this.checkOrbitSpecLim.TabIndex = 86;
			this.checkOrbitSpecLim.Text = "Limit Display to Spectrum Span";
			this.checkOrbitSpecLim.UseVisualStyleBackColor = true;
			// 
			// panelWfrm
			// 
			this.panelWfrm.BackColor = System.Drawing.SystemColors.ControlLight;
			this.panelWfrm.Controls.Add(this.label10);
			this.panelWfrm.Location = new System.Drawing.Point(11, 275);
			this.panelWfrm.Name = "panelWfrm";
			this.panelWfrm.Size = new System.Drawing.Size(763, 40);
			this.panelWfrm.TabIndex = 89;
			// Waveform header panel, hidden like the others in this layout.
			this.panelWfrm.Visible = false;
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold);
			this.label10.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.label10.Location = new System.Drawing.Point(3, 5);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(220, 25);
			this.label10.TabIndex = 57;
			this.label10.Text = "Waveform Plot Options";
			// 
			// checkWfrmTimeRevs
			// 
			this.checkWfrmTimeRevs.AutoSize = true;
			this.checkWfrmTimeRevs.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.checkWfrmTimeRevs.Location = new System.Drawing.Point(5, 3);
			this.checkWfrmTimeRevs.Name = "checkWfrmTimeRevs";
			this.checkWfrmTimeRevs.Size = new System.Drawing.Size(374, 29);
			this.checkWfrmTimeRevs.TabIndex = 88;
			this.checkWfrmTimeRevs.Text = "Show Time in Revolutions When Possible";
			this.checkWfrmTimeRevs.UseVisualStyleBackColor = true;
			// 
			// checkSpecFreqOrders
			// 
			this.checkSpecFreqOrders.AutoSize = true;
			this.checkSpecFreqOrders.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.checkSpecFreqOrders.Location = new System.Drawing.Point(11, 3);
			this.checkSpecFreqOrders.Name = "checkSpecFreqOrders";
			this.checkSpecFreqOrders.Size = new System.Drawing.Size(380, 29);
			this.checkSpecFreqOrders.TabIndex = 90;
			this.checkSpecFreqOrders.Text = "Show Frequency in Orders When Possible";
			this.checkSpecFreqOrders.UseVisualStyleBackColor = true;
			// 
			// checkSpecLogAmpl
			// 
			this.checkSpecLogAmpl.AutoSize = true;
			this.checkSpecLogAmpl.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.checkSpecLogAmpl.Location = new System.Drawing.Point(11, 73);
			this.checkSpecLogAmpl.Name = "checkSpecLogAmpl";
			this.checkSpecLogAmpl.Size = new System.Drawing.Size(227, 29);
			this.checkSpecLogAmpl.TabIndex = 91;
			this.checkSpecLogAmpl.Text = "Show Log of Amplitude";
			this.checkSpecLogAmpl.UseVisualStyleBackColor = true;
			// 
			// checkLegend
			// 
			this.checkLegend.AutoSize = true;
			this.checkLegend.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.checkLegend.Location = new System.Drawing.Point(5, 224);
			this.checkLegend.Name = "checkLegend";
			this.checkLegend.Size = new System.Drawing.Size(398, 29);
			this.checkLegend.TabIndex = 92;
			this.checkLegend.Text = "Show Legend When Overlay Data is Present";
			this.checkLegend.UseVisualStyleBackColor = true;
			// 
			// dataGridAmpUnits
			// 
			this.dataGridAmpUnits.AllowUserToAddRows = false;
			this.dataGridAmpUnits.AllowUserToDeleteRows = false;
			this.dataGridAmpUnits.AllowUserToResizeColumns = false;
			this.dataGridAmpUnits.AllowUserToResizeRows = false;
			// Fill mode spreads the columns across the grid's width, so the 89-pixel column widths
			// set below act only as fill weights; this is why the constructor skips its width and
			// height fitting in touch mode.
			this.dataGridAmpUnits.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			// Rows size to their cells, which matters with the larger shared cell font.
			this.dataGridAmpUnits.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.DisplayedCells;
			this.dataGridAmpUnits.BackgroundColor = System.Drawing.SystemColors.ControlLightLight;
			this.dataGridAmpUnits.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataGridAmpUnits.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataGridAmpUnits.Location = new System.Drawing.Point(5, 25);
			this.dataGridAmpUnits.Name = "dataGridAmpUnits";
			this.dataGridAmpUnits.RowHeadersVisible = false;
			// The row-header width is set even though row headers are hidden.
			this.dataGridAmpUnits.RowHeadersWidth = 180;
			this.dataGridAmpUnits.Size = new System.Drawing.Size(759, 200);
			this.dataGridAmpUnits.TabIndex = 95;
			// 
			// SensorUnitsColumn
			// 
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			// Every column takes the shared style, so all grid text uses the larger font.
			this.SensorUnitsColumn.DefaultCellStyle = dataGridViewCellStyle1;
			this.SensorUnitsColumn.HeaderText = "Sensor";
			this.SensorUnitsColumn.Name = "SensorUnitsColumn";
			this.SensorUnitsColumn.ReadOnly = true;
			this.SensorUnitsColumn.Width = 89;
			// 
			// WaveformColumn
			// 
			this.WaveformColumn.DefaultCellStyle = dataGridViewCellStyle1;
			this.WaveformColumn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.WaveformColumn.HeaderText = "Waveform";
			this.WaveformColumn.Items.AddRange(new object[] {
			"Displacement",
			"Velocity",
			"Acceleration"});
			this.WaveformColumn.Name = "WaveformColumn";
			this.WaveformColumn.Width = 89;
			// 
			// SpectrumColumn
			// 
			this.SpectrumColumn.DefaultCellStyle = dataGridViewCellStyle1;
			this.SpectrumColumn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.SpectrumColumn.HeaderText = "Spectrum";
			this.SpectrumColumn.Items.AddRange(new object[] {
			"Displacement",
			"Velocity",
			"Acceleration"});
			this.SpectrumColumn.Name = "SpectrumColumn";
			this.SpectrumColumn.Width = 89;
			// 
			// TransientColumn
			// 
			this.TransientColumn.DefaultCellStyle = dataGridViewCellStyle1;
			this.TransientColumn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.TransientColumn.HeaderText = "Transient";
			this.TransientColumn.Items.AddRange(new object[] {
			"Displacement",
			"Velocity",
			"Acceleration"});
			this.TransientColumn.Name = "TransientColumn";
			this.TransientColumn.Width = 89;
			// 
			// comboUnitModeAccel
			// 
			this.comboUnitModeAccel.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboUnitModeAccel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboUnitModeAccel.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.comboUnitModeAccel.FormattingEnabled = true;
			this.comboUnitModeAccel.Items.AddRange(new object[] {
			"RMS",
			"Pk",
			"Pk-Pk"});
			this.comboUnitModeAccel.Location = new System.Drawing.Point(371, 80);
			this.comboUnitModeAccel.Name = "comboUnitModeAccel";
			this.comboUnitModeAccel.Size = new System.Drawing.Size(117, 34);
			this.comboUnitModeAccel.TabIndex = 96;
            this.comboUnitModeAccel.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
			// 
			// labelAccel
			// 
			this.labelAccel.AutoSize = true;
			this.labelAccel.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.labelAccel.Location = new System.Drawing.Point(7, 83);
			this.labelAccel.Name = "labelAccel";
			this.labelAccel.Size = new System.Drawing.Size(121, 25);
			this.labelAccel.TabIndex = 97;
			this.labelAccel.Text = "Acceleration:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.label1.Location = new System.Drawing.Point(321, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(121, 25);
			this.label1.TabIndex = 98;
			this.label1.Text = "Display Units";
			// 
			// labelStepPerc
			// 
			this.labelStepPerc.AutoSize = true;
			this.labelStepPerc.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelStepPerc.Location = new System.Drawing.Point(0, 37);
			this.labelStepPerc.Name = "labelStepPerc";
			this.labelStepPerc.Size = new System.Drawing.Size(299, 25);
			this.labelStepPerc.TabIndex = 99;
			this.labelStepPerc.Text = "Spectrum Region Step Percentage:";
			// 
			// comboStepPerc
			// 
			this.comboStepPerc.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.comboStepPerc.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboStepPerc.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.comboStepPerc.FormattingEnabled = true;
			this.comboStepPerc.Items.AddRange(new object[] {
			"25%",
			"50%",
			"75%",
			"100%"});
			this.comboStepPerc.Location = new System.Drawing.Point(371, 34);
			this.comboStepPerc.Name = "comboStepPerc";
			this.comboStepPerc.Size = new System.Drawing.Size(75, 34);
			this.comboStepPerc.TabIndex = 100;
			this.comboStepPerc.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxDropDownList_Draw);
			// 
			// checkSyncCursors
			// 
			this.checkSyncCursors.AutoSize = true;
			this.checkSyncCursors.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.checkSyncCursors.Location = new System.Drawing.Point(5, 189);
			this.checkSyncCursors.Name = "checkSyncCursors";
			this.checkSyncCursors.Size = new System.Drawing.Size(499, 29);
			this.checkSyncCursors.TabIndex = 101;
			this.checkSyncCursors.Text = "Synchronize Cursors Across Plots with Compatible Units";
			this.checkSyncCursors.UseVisualStyleBackColor = true;
			// 
			// checkSpecDecibel
			// 
			this.checkSpecDecibel.AutoSize = true;
			this.checkSpecDecibel.Font = new System.Drawing.Font("Segoe UI", 14.25F);
			this.checkSpecDecibel.Location = new System.Drawing.Point(11, 38);
			// The Name string and caption differ from the classic layout, but code in this class
			// reaches the control through its field, so neither affects the logic here.
			this.checkSpecDecibel.Name = "checkSpecVelDecibel";
			this.checkSpecDecibel.Size = new System.Drawing.Size(337, 29);
			this.checkSpecDecibel.TabIndex = 102;
			this.checkSpecDecibel.Text = "Show Velocity Amplitude in Decibels";
			this.checkSpecDecibel.UseVisualStyleBackColor = true;
			// 
			// accordionControl1
			// 
			this.accordionControl1.Appearance.AccordionControl.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.accordionControl1.Appearance.AccordionControl.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.accordionControl1.Appearance.AccordionControl.Options.UseBackColor = true;
			this.accordionControl1.Appearance.AccordionControl.Options.UseFont = true;
			this.accordionControl1.Controls.Add(this.accordionContentContainer1);
			this.accordionControl1.Controls.Add(this.accordionContentContainer2);
			this.accordionControl1.Controls.Add(this.accordionContentContainer3);
			this.accordionControl1.Controls.Add(this.accordionContentContainer4);
			this.accordionControl1.Controls.Add(this.accordionContentContainer5);
			// Docked to the top at 489 pixels high, which leaves the strip below it for the OK and
			// Cancel buttons.
			this.accordionControl1.Dock = System.Windows.Forms.DockStyle.Top;
			// Elements appear in this order: General, Waveform, Spectrum, Orbit, Unit Modes.
			// Removing element 4 for acquisition leaves the other four in place.
			this.accordionControl1.Elements.AddRange(new DevExpress.XtraBars.Navigation.AccordionControlElement[] {
            this.accordionControlElement1,
            this.accordionControlElement2,
            this.accordionControlElement3,
            this.accordionControlElement4,
            this.accordionControlElement5});
			this.accordionControl1.Location = new System.Drawing.Point(0, 0);
			this.accordionControl1.Name = "accordionControl1";
			// Scroll bars show on hover when the expanded sections are taller than the 489-pixel
			// area.
			this.accordionControl1.ScrollBarMode = DevExpress.XtraBars.Navigation.ScrollBarMode.Hover;
			this.accordionControl1.Size = new System.Drawing.Size(784, 489);
			this.accordionControl1.TabIndex = 99;
			// 
			// accordionContentContainer1
			// 
			this.accordionContentContainer1.Appearance.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.accordionContentContainer1.Appearance.Options.UseBackColor = true;
			// The general container holds the units grid, its caption and the three general
			// checkboxes.
			this.accordionContentContainer1.Controls.Add(this.label1);
			this.accordionContentContainer1.Controls.Add(this.checkAutoscale);
			this.accordionContentContainer1.Controls.Add(this.checkSyncCursors);
			this.accordionContentContainer1.Controls.Add(this.checkLegend);
			this.accordionContentContainer1.Controls.Add(this.dataGridAmpUnits);
			this.accordionContentContainer1.Name = "accordionContentContainer1";
			this.accordionContentContainer1.Size = new System.Drawing.Size(765, 257);
			this.accordionContentContainer1.TabIndex = 1;
			// 
			// accordionContentContainer2
			// 
			this.accordionContentContainer2.Controls.Add(this.checkWfrmTimeRevs);
			// The waveform container also holds the step-percentage label and combo, which the
			// constructor hides in acquisition mode.
			this.accordionContentContainer2.Controls.Add(this.labelStepPerc);
			this.accordionContentContainer2.Controls.Add(this.comboStepPerc);
			this.accordionContentContainer2.Name = "accordionContentContainer2";
			this.accordionContentContainer2.Size = new System.Drawing.Size(765, 72);
			this.accordionContentContainer2.TabIndex = 2;
			// 
			// accordionContentContainer3
			// 
			this.accordionContentContainer3.Controls.Add(this.checkSpecFreqOrders);
			// The spectrum container holds all spectrum checkboxes plus the harmonic count label
			// and up-down.
			this.accordionContentContainer3.Controls.Add(this.checkAutoPeakLocate);
			this.accordionContentContainer3.Controls.Add(this.checkHarmCursor);
			this.accordionContentContainer3.Controls.Add(this.checkSpecDecibel);
			this.accordionContentContainer3.Controls.Add(this.checkSpecLogAmpl);
			this.accordionContentContainer3.Controls.Add(this.labelNumHarmCursor);
			this.accordionContentContainer3.Controls.Add(this.nudNumHarmCur);
			this.accordionContentContainer3.Name = "accordionContentContainer3";
			this.accordionContentContainer3.Size = new System.Drawing.Size(765, 246);
			this.accordionContentContainer3.TabIndex = 3;
			// 
			// accordionContentContainer4
			// 
			this.accordionContentContainer4.Controls.Add(this.checkOrbitSpecLim);
			this.accordionContentContainer4.Controls.Add(this.checkOrbitRevs);
			this.accordionContentContainer4.Controls.Add(this.textOrbitRevs);
			this.accordionContentContainer4.Name = "accordionContentContainer4";
			this.accordionContentContainer4.Size = new System.Drawing.Size(765, 80);
			this.accordionContentContainer4.TabIndex = 4;
			// 
			// accordionContentContainer5
			// 
			this.accordionContentContainer5.Controls.Add(this.labelDisp);
			this.accordionContentContainer5.Controls.Add(this.labelAccel);
			this.accordionContentContainer5.Controls.Add(this.comboUnitModeDisp);
			this.accordionContentContainer5.Controls.Add(this.comboUnitModeAccel);
			this.accordionContentContainer5.Controls.Add(this.labelVel);
			this.accordionContentContainer5.Controls.Add(this.comboUnitModeVel);
			this.accordionContentContainer5.Name = "accordionContentContainer5";
			this.accordionContentContainer5.Size = new System.Drawing.Size(765, 126);
			this.accordionContentContainer5.TabIndex = 5;
			// 
			// accordionControlElement1
			// 
			this.accordionControlElement1.Appearance.Default.BackColor = System.Drawing.SystemColors.ControlLight;
			this.accordionControlElement1.Appearance.Default.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold);
			this.accordionControlElement1.Appearance.Default.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.accordionControlElement1.Appearance.Default.Options.UseBackColor = true;
			this.accordionControlElement1.Appearance.Default.Options.UseFont = true;
			this.accordionControlElement1.Appearance.Default.Options.UseForeColor = true;
			// This link makes the container's controls appear when the element is expanded.
			this.accordionControlElement1.ContentContainer = this.accordionContentContainer1;
			// Only the General section starts expanded; the others open on demand.
			this.accordionControlElement1.Expanded = true;
			this.accordionControlElement1.Name = "accordionControlElement1";
			this.accordionControlElement1.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
			this.accordionControlElement1.Text = "General Plot Options";
			// 
			// accordionControlElement2
			// 
			this.accordionControlElement2.Appearance.Default.BackColor = System.Drawing.SystemColors.ControlLight;
			this.accordionControlElement2.Appearance.Default.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold);
			this.accordionControlElement2.Appearance.Default.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.accordionControlElement2.Appearance.Default.Options.UseBackColor = true;
			this.accordionControlElement2.Appearance.Default.Options.UseFont = true;
			this.accordionControlElement2.Appearance.Default.Options.UseForeColor = true;
			this.accordionControlElement2.ContentContainer = this.accordionContentContainer2;
			this.accordionControlElement2.Name = "accordionControlElement2";
			this.accordionControlElement2.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
			this.accordionControlElement2.Text = "Waveform Plot Options";
			// 
			// accordionControlElement3
			// 
			this.accordionControlElement3.Appearance.Default.BackColor = System.Drawing.SystemColors.ControlLight;
			this.accordionControlElement3.Appearance.Default.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold);
			this.accordionControlElement3.Appearance.Default.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.accordionControlElement3.Appearance.Default.Options.UseBackColor = true;
			this.accordionControlElement3.Appearance.Default.Options.UseFont = true;
			this.accordionControlElement3.Appearance.Default.Options.UseForeColor = true;
			this.accordionControlElement3.ContentContainer = this.accordionContentContainer3;
			this.accordionControlElement3.Name = "accordionControlElement3";
			this.accordionControlElement3.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
			this.accordionControlElement3.Text = "Spectrum Plot Options";
			// 
			// accordionControlElement4
			// 
			this.accordionControlElement4.Appearance.Default.BackColor = System.Drawing.SystemColors.ControlLight;
			this.accordionControlElement4.Appearance.Default.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold);
			this.accordionControlElement4.Appearance.Default.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.accordionControlElement4.Appearance.Default.Options.UseBackColor = true;
			this.accordionControlElement4.Appearance.Default.Options.UseFont = true;
			this.accordionControlElement4.Appearance.Default.Options.UseForeColor = true;
			this.accordionControlElement4.ContentContainer = this.accordionContentContainer4;
			this.accordionControlElement4.Name = "accordionControlElement4";
			this.accordionControlElement4.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
			this.accordionControlElement4.Text = "Orbit Plot Options";
			// 
			// accordionControlElement5
			// 
			this.accordionControlElement5.Appearance.Default.BackColor = System.Drawing.SystemColors.ControlLight;
			this.accordionControlElement5.Appearance.Default.Font = new System.Drawing.Font("Segoe UI", 14.25F, System.Drawing.FontStyle.Bold);
			this.accordionControlElement5.Appearance.Default.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			this.accordionControlElement5.Appearance.Default.Options.UseBackColor = true;
			this.accordionControlElement5.Appearance.Default.Options.UseFont = true;
			this.accordionControlElement5.Appearance.Default.Options.UseForeColor = true;
			this.accordionControlElement5.ContentContainer = this.accordionContentContainer5;
			this.accordionControlElement5.Name = "accordionControlElement5";
			this.accordionControlElement5.Style = DevExpress.XtraBars.Navigation.ElementStyle.Item;
			this.accordionControlElement5.Text = "Amplitude Unit Modes";
			// 
			// PlotSetupOptions
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.ClientSize = new System.Drawing.Size(784, 551);
			// The accordion is added first, followed by the hidden header panels and the two
			// buttons.
			this.Controls.Add(this.accordionControl1);
			this.Controls.Add(this.panelWfrm);
			this.Controls.Add(this.panelOrbit);
			this.Controls.Add(this.panelSpec);
			this.Controls.Add(this.panelGeneral);
			this.Controls.Add(this.panelAmpUnitModes);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			// A fixed tool-window border keeps the dialog from being resized by the user.
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "PlotSetupOptions";
			// The form centres on its owner when it is shown with one.
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Plot Options";
			// The closing check is hooked up in both layouts, so the orbit revolution validation
			// applies either way.
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PlotSetupOptions_FormClosing);
			this.panelAmpUnitModes.ResumeLayout(false);
			this.panelAmpUnitModes.PerformLayout();
			this.panelGeneral.ResumeLayout(false);
			this.panelGeneral.PerformLayout();
			this.panelSpec.ResumeLayout(false);
			this.panelSpec.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.nudNumHarmCur)).EndInit();
			this.panelOrbit.ResumeLayout(false);
			this.panelOrbit.PerformLayout();
			this.panelWfrm.ResumeLayout(false);
			this.panelWfrm.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridAmpUnits)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.accordionControl1)).EndInit();
			this.accordionControl1.ResumeLayout(false);
			this.ResumeLayout(false);

        }

		#endregion

        #endregion
    }
}
