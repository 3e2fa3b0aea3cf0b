/*
 * Coordinates one analysis screen: a measurement selector (_dmd), a mode-shape tree (_msd), a
 * stability plot with its legend (_plot, _mspl), an averaged reconstruction plot (_plotOverall)
 * and a camera tab. LoadProject binds a project, fills the child controls and restores splitter
 * positions from the app settings. Selection callbacks from _dmd, the menus and the option
 * controls all end in OnDerivedMeasurementSelected, which redraws both plots from each selected
 * measurement's calculation container. Shared state lives in _currentProject,
 * _selectedDerivedMeas, _selectedModeShape, _decibelMode and _useAlignedData; the last one decides
 * whether AltCalcContainer is used in place of CalcContainer. The singleton event subscriptions
 * made in the constructor are removed only by Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using QUAVIREX;
using QUAVIREX.Modal.Calculations;
using QUAVIREX.Modal.Structs;
using QUAVIREX.Shared.Controls;
using LorraRex;
using ImageFormat = System.Drawing.Imaging.ImageFormat;

namespace ModalAnalysis
{
	public partial class Stability_Analysis : UserControl
	{
		#region Main Controls

		/// <summary>
		/// Stays null until LoadProject receives a project; the MeasLoc handlers return early while
		/// it is null.
		/// </summary>
		private ModalProjectStruct _currentProject = null;
		private DerivedMeasurementDisplay _dmd;
		private ModeShapeTree _msd;
		private StabilityOptionsDisplay _sod;
		private ModalStabilityPlot _plot;
		private ModalOverallPlot _plotOverall;
		private Stability_CameraDisplay _camera;

		#endregion

		#region Member Variables

		/// <summary>
		/// Current measurement selection. OnDerivedMeasurementSelected stores the caller's list
		/// reference here, and OnDerivedMeasChanged and OnSynchToModeShape later edit that list in
		/// place.
		/// </summary>
		private List<DerivedMeasurement> _selectedDerivedMeas;
		/// <summary>
		/// Set only by OnModeShapeSelected and re-highlighted at the end of every redraw, because
		/// ClearData at the start of a redraw drops the highlight.
		/// </summary>
		private ModeShape _selectedModeShape;
		private ModalStabilityPlotLegend _mspl;
		private LorraRex.QUAVIREX_log _logger;
		/// <summary>
		/// Chooses whether magnitudes pass through ConvertToLog and which unit strings are
		/// requested. The context menu toggles it, while LoadProject and UnitPreferencesChanged
		/// reset it from the project's ShowFreqPlotsInDb.
		/// </summary>
		private bool _decibelMode = false;
		private Form _parentForm;
		/// <summary>
		/// True only while LoadProject assigns splitter distances, so the SplitterMoved handlers do
		/// not write those programmatic positions back into the settings.
		/// </summary>
		private bool _inUpdate = false;

		/// <summary>
		/// When true, every lookup uses a measurement's AltCalcContainer if it has one, and
		/// AlignedModeShapes replaces ModeShapes.
		/// </summary>
		private bool _useAlignedData = false;

		#endregion

		#region Constructors

		/// <summary>
		/// Child controls are created after InitializeComponent so the designer panels exist to
		/// host them. The option controls are left unchecked, as in the designer, so no
		/// CheckedChanged handler runs here; those handlers use _currentProject, which is still
		/// null at this point.
		/// </summary>
		public Stability_Analysis(QUAVIREX_log logger, Form parentForm)
		{
			InitializeComponent();

			_logger = logger;
			_parentForm = parentForm;

			_selectedDerivedMeas = new List<DerivedMeasurement>();
			_selectedModeShape = null;
			_dmd = new DerivedMeasurementDisplay(OnDerivedMeasurementSelected);
			_dmd.Dock = DockStyle.Fill;
			panelLeft.Controls.Add(_dmd);

			// _sod is not docked into any panel; OnStabilityOptions shows it as a modal dialog,
			// and its callback is OnStabilityOptionsChanged.
			_sod = new StabilityOptionsDisplay(OnStabilityOptionsChanged);

			_msd = new ModeShapeTree(_logger);
			_msd.SetModeShapeSelectedDelegate(OnModeShapeSelected, OnSynchToModeShape);
			_msd.Dock = DockStyle.Fill;
			panelRight.Controls.Add(_msd);

			_plot = new ModalStabilityPlot();
			_plot.RightClicked += _plot_RightClicked;
			panelPlot.Controls.Add(_plot);

			_plotOverall = new ModalOverallPlot();
			splitContPlots.Panel2.BackColor = SystemColors.ControlLightLight;
			splitContPlots.Panel2.Controls.Add(_plotOverall);
			_plotOverall.RightClicked += _plotOverall_RightClicked;

			checkBoxPolarCalcs.Checked = false;
			checkBoxJointFit.Checked = false;
			checkBoxFilterFRF.Checked = false;

			numericMsGroupMultiplier.Visible = false;
			labelGt.Visible = false;
			checkBoxPolarCalcs.Visible = false;
			checkBoxJointFit.Visible = false;
			checkBoxFilterFRF.Visible = false;

			// The legend is added after _plot so that it sits above the plot; panelPlot_Resize
			// brings it to the front again and places it.
			_mspl = new ModalStabilityPlotLegend();
			panelPlot.Controls.Add(_mspl);

			// The camera tab shows the project's recording with its measurement locations.
			_camera = new Stability_CameraDisplay(_parentForm);
			_camera.Dock = DockStyle.Fill;
			tabPageCamera.Controls.Add(_camera);

			// These singleton events hold a reference to this control until Cleanup removes them;
			// both handlers do nothing while no project is loaded.
			MeasLocChangeManager.Instance.MeasLocChangedEvent += OnMeasLocChanged;
			MeasLocChangeManager.Instance.DerivedMeasChangedEvent += OnDerivedMeasChanged;

			//wire up splitter resizing to save positions of the splitters
			this.splitContLeftCenter.SplitterMoved += this.SplitContLeftCenter_SplitterMoved;
			this.splitContModes.SplitterMoved += this.SplitContModes_SplitterMoved;
			this.splitContPlots.SplitterMoved += this.SplitContPlots_SplitterMoved;
		}

		/// <summary>
		/// Persists the selector width only for moves the user makes with a project loaded. The
		/// SplitX &gt; 0 test keeps a zero position out of the settings, and LoadProject would
		/// treat a stored zero as unset anyway.
		/// </summary>
		private void SplitContLeftCenter_SplitterMoved(object sender, SplitterEventArgs e)
		{
			if (!_inUpdate && _currentProject != null && e.SplitX > 0)
			{
				var settings = MainModalForm.GetAppSettingsModal();
				if (settings.StabilitySelectorSplit != e.SplitX)
				{
					settings.StabilitySelectorSplit = e.SplitX;
				}
			}
		}

		/// <summary>
		/// Same rule as the selector splitter, applied to the width of the mode-tree pane.
		/// </summary>
		private void SplitContModes_SplitterMoved(object sender, SplitterEventArgs e)
		{
			if (!_inUpdate && _currentProject != null && e.SplitX > 0)
			{
				var settings = MainModalForm.GetAppSettingsModal();
				if (settings.StabilityModesSplit != e.SplitX)
				{
					settings.StabilityModesSplit = e.SplitX;
				}
			}
		}

		/// <summary>
		/// splitContPlots is oriented horizontally, so its position is read from SplitY rather than
		/// SplitX.
		/// </summary>
		private void SplitContPlots_SplitterMoved(object sender, SplitterEventArgs e)
		{
			if (!_inUpdate && _currentProject != null && e.SplitY > 0)
			{
				var settings = MainModalForm.GetAppSettingsModal();
				if (settings.StabilityPlotsSplit != e.SplitY)
				{
					settings.StabilityPlotsSplit = e.SplitY;
				}
			}
		}

		#endregion

		#region Plot Related

		/// <summary>
		/// Builds the context menu for the clicked region of the stability plot. An axis-label
		/// click adds a Linear/Decibel pair with the current mode checked; a plot-area click adds
		/// options, display toggles and image export.
		/// </summary>
		private void _plot_RightClicked(object oSender, PointF rtClickPoint, QuavirexPlot.PlotClickType type, ref ContextMenuStrip mnuContextMenu)
		{
			if (type == QuavirexPlot.PlotClickType.None || type == QuavirexPlot.PlotClickType.Target)
			{
				return;
			}

			if (type == QuavirexPlot.PlotClickType.Xlabel)
			{
				// A separator is added only when other items are already in the menu, so the menu
				// never starts with a separator.
				if (mnuContextMenu.Items.Count > 0)
				{
					mnuContextMenu.Items.Add("-");
				}

				ToolStripMenuItem menuLinear = new ToolStripMenuItem("Linear", null, ConvertLinearOrDb);
				ToolStripMenuItem menuDecibel = new ToolStripMenuItem("Decibel", null, ConvertLinearOrDb);

				if (_decibelMode)
				{
					menuDecibel.Checked = true;
					menuLinear.Checked = false;
				}
				else
				{
					menuDecibel.Checked = false;
					menuLinear.Checked = true;
				}

				mnuContextMenu.Items.Add(menuLinear);
				mnuContextMenu.Items.Add(menuDecibel);
			}

			if (type == QuavirexPlot.PlotClickType.Plot)
			{
				ToolStripMenuItem menuStabOptions = new ToolStripMenuItem("Stability Options", null, OnStabilityOptions);

				mnuContextMenu.Items.Add(menuStabOptions);
				mnuContextMenu.Items.Add("-");

				ToolStripMenuItem menuShowSymbols = new ToolStripMenuItem("Show Symbols", null, OnShowSymbols);
				menuShowSymbols.Checked = _currentProject.PlotProperties.ShowStabilityPlotSymbols;

				ToolStripMenuItem menuShowModeShapes = new ToolStripMenuItem("Show Mode Shapes", null, OnShowShapes);
				menuShowModeShapes.Checked = _currentProject.PlotProperties.ShowStabilityPlotModeShapes;

				mnuContextMenu.Items.Add(menuShowSymbols);
				mnuContextMenu.Items.Add(menuShowModeShapes);
				mnuContextMenu.Items.Add("-");

				ToolStripMenuItem menuCopyPlotImage = new ToolStripMenuItem("Copy Image", null, OnCopyPlotImage);
				// OnCopyPlotImage and OnSavePlotImage read this Tag back to decide whether to
				// render the stability plot with its legend or the overall plot.
				menuCopyPlotImage.Tag = enStabilityPlotType.Stability;

				ToolStripMenuItem menuSavePlotImage = new ToolStripMenuItem("Save Image", null, OnSavePlotImage);
				menuSavePlotImage.Tag = enStabilityPlotType.Stability;

				mnuContextMenu.Items.Add(menuCopyPlotImage);
				mnuContextMenu.Items.Add(menuSavePlotImage);
			}
		}

		private void _plotOverall_RightClicked(object oSender, PointF rtClickPoint, QuavirexPlot.PlotClickType type, ref ContextMenuStrip mnuContextMenu)
		{
			if (type == QuavirexPlot.PlotClickType.None || type == QuavirexPlot.PlotClickType.Target)
			{
				return;
			}

			if (type == QuavirexPlot.PlotClickType.Plot)
			{
				ToolStripMenuItem menuCopyPlotImage = new ToolStripMenuItem("Copy Image", null, OnCopyPlotImage);
				// The CurveFit tag routes export to GetPlotImageOverall, which draws no legend.
				menuCopyPlotImage.Tag = enStabilityPlotType.CurveFit;

				ToolStripMenuItem menuSavePlotImage = new ToolStripMenuItem("Save Image", null, OnSavePlotImage);
				menuSavePlotImage.Tag = enStabilityPlotType.CurveFit;

				mnuContextMenu.Items.Add(menuCopyPlotImage);
				mnuContextMenu.Items.Add(menuSavePlotImage);
			}
		}

		#endregion

		#region Event Handling

		/// <summary>
		/// Acts only when the clicked item is not already checked; clicking the checked mode does
		/// nothing. The sibling item is found by its text among the parent's items and unchecked,
		/// and then the same selection is redrawn so ConvertToLog is applied or removed. The choice
		/// is not written to the project, so the next LoadProject or UnitPreferencesChanged
		/// replaces it with ShowFreqPlotsInDb.
		/// </summary>
		private void ConvertLinearOrDb(object sender, EventArgs e)
		{
			var selectedMenu = sender as ToolStripMenuItem;
			if (selectedMenu == null) return;

			if (selectedMenu.Text == "Linear" && !selectedMenu.Checked)
			{
				_decibelMode = false;
				selectedMenu.Checked = true;

				foreach (var menuItem in selectedMenu.GetCurrentParent().Items)
				{
					ToolStripMenuItem decibelMenuItem = null;
					if (menuItem is ToolStripMenuItem)
					{
						decibelMenuItem = menuItem as ToolStripMenuItem;
					}

					if (decibelMenuItem != null && decibelMenuItem.Text == "Decibel")
					{
						decibelMenuItem.Checked = false;
					}
				}

				OnDerivedMeasurementSelected(_selectedDerivedMeas);
			}

			if (selectedMenu.Text == "Decibel" && !selectedMenu.Checked)
			{
				_decibelMode = true;
				selectedMenu.Checked = true;

				foreach (var menuItem in selectedMenu.GetCurrentParent().Items)
				{
					ToolStripMenuItem linearMenuItem = null;
					if (menuItem is ToolStripMenuItem)
					{
						linearMenuItem = menuItem as ToolStripMenuItem;
					}

					if (linearMenuItem != null && linearMenuItem.Text == "Linear")
					{
						linearMenuItem.Checked = false;
					}
				}

				OnDerivedMeasurementSelected(_selectedDerivedMeas);
			}
		}

		/// <summary>
		/// Rebuilds every view from the current project after measurement locations change. The
		/// previous selection is reapplied to _dmd after it is repopulated, and the stability
		/// options are refreshed last.
		/// </summary>
		private void OnMeasLocChanged()
		{
			if (_currentProject == null)
			{
				return;
			}

			_plot.ClearData();
			_plotOverall.ClearData();

			_dmd.Populate(_currentProject, false);
			_msd.LoadProject(_currentProject, _useAlignedData);

			_dmd.SelectDerivedMeas(_selectedDerivedMeas, false, true);

			_sod.Populate(_currentProject);
		}

		/// <summary>
		/// Keeps the stored selection consistent with created or deleted measurements before
		/// pushing it back to _dmd. Created items are added only if they are not already present,
		/// so a repeated event does not add duplicates.
		/// </summary>
		private void OnDerivedMeasChanged(List<DerivedMeasurement> dmList, enMeasLocChangeType changeType)
		{
			if (_currentProject == null)
			{
				return;
			}

			_msd.LoadProject(_currentProject, _useAlignedData);

			if (changeType == enMeasLocChangeType.Deleted)
			{
				foreach (var dm in dmList)
				{
					_selectedDerivedMeas.Remove(dm);
				}
			}

			if (changeType == enMeasLocChangeType.Created)
			{
				foreach (var dm in dmList)
				{
					if (!_selectedDerivedMeas.Contains(dm))
					{
						_selectedDerivedMeas.Add(dm);
					}
				}
			}

			_dmd.SelectDerivedMeas(_selectedDerivedMeas, true, true);
		}

		/// <summary>
		/// Both plots are cleared even when the same project is passed again. The selection is
		/// reset only when a different project object arrives, so reloading the same project keeps
		/// it. A null project returns here, leaving the screen empty.
		/// </summary>
		public void LoadProject(ModalProjectStruct project)
		{
			_plot.ClearData();
			_plotOverall.ClearData();

			if (this._currentProject != project)
			{
				_selectedDerivedMeas = new List<DerivedMeasurement>();
			}

			this._currentProject = project;

			if (_currentProject == null)
			{
				return;
			}

			_decibelMode = _currentProject.ShowFreqPlotsInDb;

			_dmd.Populate(_currentProject, true);
			_msd.LoadProject(_currentProject, _useAlignedData);

			// If _dmd already reports selected items after Populate, it recalculates them;
			// otherwise the stored selection is pushed to it.
			if (_dmd.SelectedItems <= 0)
			{
				_dmd.SelectDerivedMeas(_selectedDerivedMeas, false, true);
			}
			else
            {
				_dmd.Recalculate();
			}

			_sod.Populate(_currentProject);
			_camera.LoadProject(_currentProject);

			// The legend is shown only while stability symbols are drawn, the same rule
			// OnShowSymbols applies.
			if (_currentProject.PlotProperties.ShowStabilityPlotSymbols)
			{
				_mspl.Show();
				_mspl.BringToFront();
			}
			else
			{
				_mspl.Hide();
			}

			AppSettingsModal settings = MainModalForm.GetAppSettingsModal();

			// Guards the splitter assignments below, so any SplitterMoved raised by them is not
			// written back into the settings.
			_inUpdate = true;

			//enforce min usability width
			if (settings.StabilitySelectorSplit <= 0)
			{
				settings.StabilitySelectorSplit = 127;
			}

			if (splitContLeftCenter.SplitterDistance != settings.StabilitySelectorSplit)
			{
				splitContLeftCenter.SplitterDistance = settings.StabilitySelectorSplit;
			}

			if (settings.StabilityModesSplit <= 0)
			{
				settings.StabilityModesSplit = splitContModes.SplitterDistance;
			}

			if (splitContModes.SplitterDistance != settings.StabilityModesSplit)
			{
				splitContModes.SplitterDistance = settings.StabilityModesSplit;
			}

			if (settings.StabilityPlotsSplit <= 0)
			{
				settings.StabilityPlotsSplit = splitContPlots.SplitterDistance;
			}

			if (splitContPlots.SplitterDistance != settings.StabilityPlotsSplit)
			{
				splitContPlots.SplitterDistance = settings.StabilityPlotsSplit;
			}

			_inUpdate = false;
		}

		/// <summary>
		/// Rebuilds the selection so that it holds every valid measurement whose fit contains the
		/// chosen shape, then pushes it to _dmd and highlights the shape. For a grouped shape,
		/// frequencies are compared within [MinFrequency, MaxFrequency] after rounding to 3
		/// decimals; for example, 12.3451 counts against a minimum of 12.3454 because both round to
		/// 12.345. An ungrouped shape requires an exact match on CenterFrequency.
		/// </summary>
		private void OnSynchToModeShape(ModeShape shape)
		{
			_selectedDerivedMeas.Clear();
			foreach (var dm in _currentProject.GetDerivedMeasurements())
			{
				if (dm.IsValid)
				{
					var calcContainer = (_useAlignedData && dm.AltCalcContainer != null) ? dm.AltCalcContainer : dm.CalcContainer;

					if (shape.ListModeShapes.Count > 0)  //status from a grouped shape
					{
						if (calcContainer.CalculatedModeShapes.Any(x => (Math.Round(x.frequency, 3) >= Math.Round(shape.MinFrequency, 3)) &&
						                                                (Math.Round(x.frequency, 3) <= Math.Round(shape.MaxFrequency, 3))))
						{
							_selectedDerivedMeas.Add(dm);
						}
					}
					else  // status from a UN-grouped shape
					{
                        if (calcContainer.CalculatedModeShapes.Any(x => x.frequency == shape.CenterFrequency))
                        {
                            _selectedDerivedMeas.Add(dm);
                        }
                    }
				}
			}

			_dmd.SelectDerivedMeas(_selectedDerivedMeas, true, true);
			_plot.SelectCalculatedModeShape(shape);
		}

		/// <summary>
		/// Main redraw path. Each measurement's container is chosen, computed on demand if it is
		/// absent, and its measured FRF, fitted shapes and stability symbols are sent to _plot. The
		/// reconstructions are then averaged for _plotOverall. The finally block turns the spinner
		/// off even when an exception is suppressed.
		/// </summary>
		private void OnDerivedMeasurementSelected(List<DerivedMeasurement> listDerivedMeas)
		{
			try
			{
				AppControl.Instance.NotifyEnableSpinner(true, "Stability_Analysis.OnDerivedMeasurementSelected");

				_plot.ClearData();
				_plotOverall.ClearData();

				_selectedDerivedMeas = listDerivedMeas;

				bool validData = false;
				List<double[]> listFrfRecon = new List<double[]>();

				foreach (DerivedMeasurement dm in listDerivedMeas)
				{
					ModalCalculationContainer cc = dm.CalcContainer;

					if (_useAlignedData && dm.AltCalcContainer != null)
					{
						cc = dm.AltCalcContainer;
					}

					if (cc == null)
					{
						// Calculates this measurement when it has no container yet, then picks the
						// container again using the aligned-data rule.
						_currentProject.CalculateDerivedMeasData(dm, calculateStabilityPlotData: true, recalcOrVerbose: true, setAlignedData: _useAlignedData);
						cc = (_useAlignedData && dm.AltCalcContainer != null) ? dm.AltCalcContainer : dm.CalcContainer;
					}

					if (cc != null)
					{
						var stringTuple = _currentProject.GetFRFUnitStrings(cc.NumAmpUnits, cc.DenAmpUnits, _decibelMode);
						string unit1 = stringTuple.Item1;
						string unit2 = stringTuple.Item2;

						double[] measured = _decibelMode ? ModalCalculationContainer.ConvertToLog(cc.FRFMagnitude) : cc.FRFMagnitude;
						double[] recon = _decibelMode ? ModalCalculationContainer.ConvertToLog(cc.FRFReconstructed) : cc.FRFReconstructed;

						// Only fits that produced at least one mode shape contribute to the
						// averaged reconstruction.
						if (cc.CalculatedModeShapes.Count > 0)
						{
							listFrfRecon.Add(recon);
						}

						_plot.SetFRF(measured, cc.DeltaFreq, _currentProject.ActualFmax, cc.BinFreqs, unit1, unit2, _currentProject.ActualFmax);

						if (_currentProject.PlotProperties.ShowStabilityPlotModeShapes)
						{
							_plot.SetCalculatedModeShapes(cc.CalculatedModeShapes);
						}

						if (_currentProject.PlotProperties.ShowStabilityPlotSymbols)
						{
							_plot.SetStabilityData(cc.StabSymbols);
							// Hiding the symbols paints the right axis in the panel's own
							// ControlLightLight background, so the axis blends into the panel.
							_plot.YYAxisColor = Color.DeepSkyBlue;
						}
						else
						{
							_plot.YYAxisColor = SystemColors.ControlLightLight;
						}

						validData = true;
					}
				}

				// Takes the element-wise mean over the reconstructions using the length of the
				// first array, then min-max scales the result to 0..1. For example, [2,4] and
				// [4,8] average to [3,6], which normalizes to [0,1].
				if (listFrfRecon.Count > 0)
				{
					double[] overallRecon = Enumerable.Repeat(0.0, listFrfRecon.First().Length).ToArray();

					for (int i = 0; i < overallRecon.Length; ++i)
					{
						listFrfRecon.ForEach(x => overallRecon[i] += x[i]);
						overallRecon[i] /= listFrfRecon.Count;
					}

					double[] normalized = overallRecon.Select(x => (x - overallRecon.Min()) / (overallRecon.Max() - overallRecon.Min())).ToArray();

					// The measurement with the largest DeltaFreq supplies the frequency axis for
					// the overall plot; with DeltaFreq values of 0.5 and 1.0, the one at 1.0 is
					// used. _selectedDerivedMeas is the same list as listDerivedMeas after the
					// assignment above.
					double deltaFreq = 0;
					int index = -1;
					for (int i = 0; i < _selectedDerivedMeas.Count; ++i)
					{
						DerivedMeasurement dm = _selectedDerivedMeas[i];
						if (_useAlignedData && dm.AltCalcContainer != null)
						{
							if (dm.AltCalcContainer.DeltaFreq > deltaFreq)
							{
								deltaFreq = dm.AltCalcContainer.DeltaFreq;
								index = i;
							}
						}
						else
						{
							if (dm.CalcContainer.DeltaFreq > deltaFreq)
							{
								deltaFreq = dm.CalcContainer.DeltaFreq;
								index = i;
							}
						}
					}

					var ccRef = (_useAlignedData && _selectedDerivedMeas[index].AltCalcContainer != null) ? _selectedDerivedMeas[index].AltCalcContainer : _selectedDerivedMeas[index].CalcContainer;
					_plotOverall.SetFRFRecon(normalized, ccRef.DeltaFreq, _currentProject.ActualFmax, ccRef.BinFreqs, _currentProject.StabilityProperties.MinFrequency, _currentProject.ActualFmax);

					// Collects each project-level shape that has a member whose CenterFrequency
					// exactly equals a frequency fitted in any selected measurement; Contains
					// keeps each shape to one entry.
					List<ModeShape> shapesToPlot = new List<ModeShape>();
					foreach (ModeShape shape in _useAlignedData ? _currentProject.AlignedModeShapes : _currentProject.ModeShapes)
					{
						foreach (DerivedMeasurement dm in listDerivedMeas)
						{
							var ccTemp = (_useAlignedData && dm.AltCalcContainer != null) ? dm.AltCalcContainer : dm.CalcContainer;
							foreach (CalculatedModeShape cms in ccTemp.CalculatedModeShapes)
							{
								if (shape.ListModeShapes.Any(x => x.CenterFrequency == cms.frequency))
								{
									if (!shapesToPlot.Contains(shape))
									{
										shapesToPlot.Add(shape);
									}
								}
							}
						}
					}

					_plotOverall.SetCalculatedModeShapes(shapesToPlot);
				}

				// With no usable container, the plots are hidden behind the no-data label and the
				// tree's status marks are cleared.
				if (!validData)
				{
					_msd.ClearModeShapeStatus();
					EnableNoDataMsg(true);
				}
				else
				{
					EnableNoDataMsg(false);
					_msd.SetModeShapeStatus(_selectedDerivedMeas);

					if (_selectedModeShape != null)
					{
						_plot.SelectCalculatedModeShape(_selectedModeShape);
						_plotOverall.SelectCalculatedModeShape(_selectedModeShape);
					}
				}
			}
			catch (Exception)
			{
				;  // Suppress unexpected message box from appearing when going to other analysis screen
			}
			finally
			{
				AppControl.Instance.NotifyEnableSpinner(false, "Stability_Analysis.OnDerivedMeasurementSelected");
			}
		}

		/// <summary>
		/// Only highlights the shape on both plots; no recalculation or redraw happens.
		/// </summary>
		private void OnModeShapeSelected(ModeShape shape)
		{
			_selectedModeShape = shape;
			_plot.SelectCalculatedModeShape(shape);
			_plotOverall.SelectCalculatedModeShape(shape);
		}

		/// <summary>
		/// Recomputes every measurement with the new options, refreshes the tree and then redraws
		/// the current selection.
		/// </summary>
		private void OnStabilityOptionsChanged()
		{
			try
			{
				AppControl.Instance.NotifyEnableSpinner(true, "Stability_Analysis.OnStabilityOptionsChanged");

				_currentProject.CalculateAllDerivedMeasData();
				_msd.Populate();

				if (_selectedDerivedMeas != null)
				{
					OnDerivedMeasurementSelected(_selectedDerivedMeas);
				}
			}
			catch (Exception)
			{
				;  // Suppress unexpected message box from appearing when going to other analysis screen
			}
			finally
			{
				AppControl.Instance.NotifyEnableSpinner(false, "Stability_Analysis.OnStabilityOptionsChanged");
			}
		}

		private void OnAlignedChange(object sender, EventArgs e)
		{
			if (!_useAlignedData && !(_currentProject.ModalTemplate.HaveAlignedData))
			{
				return;
			}
			else
			{
				_useAlignedData = !_useAlignedData;

				OnMeasLocChanged();
			}
		}

		private void OnStabilityOptions(object sender, EventArgs e)
		{
			_sod.ShowDialog();
		}

		/// <summary>
		/// Flips the project's symbol flag, syncs the legend, and redraws so that SetStabilityData
		/// and the axis colour follow the new setting.
		/// </summary>
		private void OnShowSymbols(object sender, EventArgs e)
		{
			_currentProject.PlotProperties.ShowStabilityPlotSymbols = !_currentProject.PlotProperties.ShowStabilityPlotSymbols;

			if (_currentProject.PlotProperties.ShowStabilityPlotSymbols)
			{
				_mspl.Show();
				_mspl.BringToFront();
			}
			else
			{
				_mspl.Hide();
			}

			OnDerivedMeasurementSelected(_selectedDerivedMeas);
		}

		private void OnShowShapes(object sender, EventArgs e)
		{
			_currentProject.PlotProperties.ShowStabilityPlotModeShapes = !_currentProject.PlotProperties.ShowStabilityPlotModeShapes;
			OnDerivedMeasurementSelected(_selectedDerivedMeas);
		}

		/// <summary>
		/// Re-reads the decibel preference from the project and redraws. With an empty selection,
		/// the redraw only shows the no-data message.
		/// </summary>
		public void UnitPreferencesChanged()
		{
			if (_currentProject != null)
			{
				_decibelMode = _currentProject.ShowFreqPlotsInDb;
			}

			OnDerivedMeasurementSelected(_selectedDerivedMeas);
		}

		/// <summary>
		/// Regroups the project's mode shapes with the new tolerance (3 by default in the
		/// designer), refreshes the tree and its statuses, and redraws.
		/// </summary>
		private void numericMsGroupMultiplier_ValueChanged(object sender, EventArgs e)
		{
			double val = (double)numericMsGroupMultiplier.Value;
			_currentProject.StabilityProperties.ModeShapeGroupingTolerance = val;

			_currentProject.DetermineModeShapes(_useAlignedData);
			_msd.Populate();
			_msd.SetModeShapeStatus(_selectedDerivedMeas);

			if (_selectedDerivedMeas != null)
			{
				OnDerivedMeasurementSelected(_selectedDerivedMeas);
			}
		}

		/// <summary>
		/// All three option handlers follow one order: set the project flag, recompute every
		/// measurement, refresh the tree and statuses, then redraw the selection.
		/// </summary>
		private void checkBoxPolarCalcs_CheckedChanged(object sender, EventArgs e)
		{
			_currentProject.PolarCalcs = checkBoxPolarCalcs.Checked;
			_currentProject.CalculateAllDerivedMeasData();
			_msd.Populate();
			_msd.SetModeShapeStatus(_selectedDerivedMeas);
			OnDerivedMeasurementSelected(_selectedDerivedMeas);
		}

		private void checkBoxJointFit_CheckedChanged(object sender, EventArgs e)
		{
			_currentProject.JointFit = checkBoxJointFit.Checked;
			_currentProject.CalculateAllDerivedMeasData();
			_msd.Populate();
			_msd.SetModeShapeStatus(_selectedDerivedMeas);
			OnDerivedMeasurementSelected(_selectedDerivedMeas);
		}

		private void checkBoxFilterFRF_CheckedChanged(object sender, EventArgs e)
		{
			_currentProject.FilterFRF = checkBoxFilterFRF.Checked;
			_currentProject.CalculateAllDerivedMeasData();
			_msd.Populate();
			_msd.SetModeShapeStatus(_selectedDerivedMeas);
			OnDerivedMeasurementSelected(_selectedDerivedMeas);
		}

		/// <summary>
		/// Can be raised before the constructor creates _mspl, hence the null check. The legend is
		/// pinned 10 px from the right edge and 20 px from the top; for a 316 px panel and a 100 px
		/// legend, it sits at X 206. The tolerance label is centred 20 px below the legend, the
		/// numeric box is centred 5 px below the label, and the check boxes stack left-aligned
		/// under them with 5 px gaps.
		/// </summary>
		private void panelPlot_Resize(object sender, EventArgs e)
		{
			if (_mspl == null)
			{
				return;
			}

			_mspl.BringToFront();

			int newX = panelPlot.Width - _mspl.Width - 10;
			int newY = 20;
			_mspl.Location = new Point(newX, newY);

			int newCx = _mspl.Location.X + (_mspl.Width - labelGt.Width) / 2;
			int newCy = _mspl.Location.Y + _mspl.Height + 20;
			labelGt.Location = new Point(newCx, newCy);

			newCx = _mspl.Location.X + (_mspl.Width - numericMsGroupMultiplier.Width) / 2;
			newCy = labelGt.Location.Y + labelGt.Height + 5;
			numericMsGroupMultiplier.Location = new Point(newCx, newCy);

			newCy = numericMsGroupMultiplier.Location.Y + numericMsGroupMultiplier.Height + 5;
			checkBoxPolarCalcs.Location = new Point(labelGt.Location.X, newCy);
			newCy += checkBoxPolarCalcs.Height + 5;

			checkBoxJointFit.Location = new Point(labelGt.Location.X, newCy);
			newCy += checkBoxJointFit.Height + 5;

			checkBoxFilterFRF.Location = new Point(labelGt.Location.X, newCy);

			// The no-data label is centred in the panel using its own size.
			labelNoData.Location = new Point(panelPlot.Width / 2 - labelNoData.Width / 2, panelPlot.Height / 2 - labelNoData.Height / 2);
		}

		/// <summary>
		/// Deselecting is raised for the tab being left, so leaving the camera tab processes any
		/// location changes made there.
		/// </summary>
		private void tabControl_Deselecting(object sender, TabControlCancelEventArgs e)
		{
			if (e.TabPage == tabPageCamera)
			{
				ModalDisplacement.ProcessChangedMeasurementLocations(_currentProject);
			}
		}

		/// <summary>
		/// The plots and the no-data label are shown as exact opposites of each other.
		/// </summary>
		public void EnableNoDataMsg(bool enable)
		{
			if (_plot != null)
			{
				_plot.Visible = !enable;
				_plotOverall.Visible = !enable;
			}

			labelNoData.Visible = enable;
		}

		/// <summary>
		/// Detaches from the singleton's events; without this, the manager keeps the control alive
		/// and keeps calling its handlers.
		/// </summary>
		public void Cleanup()
		{
			MeasLocChangeManager.Instance.MeasLocChangedEvent -= OnMeasLocChanged;
			MeasLocChangeManager.Instance.DerivedMeasChangedEvent -= OnDerivedMeasChanged;
		}

		/// <summary>
		/// Exports the plot chosen by the menu Tag with a title made from the project's file name,
		/// or "Unknown Project" when none is loaded. If the sender is not a menu item, unboxing the
		/// null Tag throws and the empty catch ends the handler.
		/// </summary>
		private void OnSavePlotImage(object sender, EventArgs e)
		{
			try
			{
				enStabilityPlotType plotType = (enStabilityPlotType)(sender as ToolStripMenuItem)?.Tag;

				bool isCurveFit = plotType == enStabilityPlotType.CurveFit;
				var plotName = isCurveFit ? "Stability Curve Fit" : "Stability";

				string projectName = "Unknown Project";
				if (_currentProject != null)
				{
					projectName = Path.GetFileNameWithoutExtension(_currentProject.FileName) ?? "";
				}

				string name = projectName + " - " + plotName;
				var plotImage = isCurveFit ? GetPlotImageOverall() : GetPlotImage();
				var bitmap = SaveImageHelper.AddTitleToImage(plotImage, projectName, plotName);

				SavePlot(this, bitmap, name);
			}
			catch (Exception)
			{
				;
			}
		}

		/// <summary>
		/// Follows the same steps as saving, but uses the shorter title "Curve Fit" and places the
		/// titled bitmap on the clipboard.
		/// </summary>
		private void OnCopyPlotImage(object sender, EventArgs e)
		{
			try
			{
				enStabilityPlotType plotType = (enStabilityPlotType)(sender as ToolStripMenuItem)?.Tag;

				bool isCurveFit = plotType == enStabilityPlotType.CurveFit;
				var plotName = isCurveFit ? "Curve Fit" : "Stability";

				string projectName = "Unknown Project";
				if (_currentProject != null)
				{
					projectName = Path.GetFileNameWithoutExtension(_currentProject.FileName) ?? "";
				}

				var plotImage = isCurveFit ? GetPlotImageOverall() : GetPlotImage();
				var bitmap = SaveImageHelper.AddTitleToImage(plotImage, projectName, plotName);

				Clipboard.SetImage(bitmap);
			}
			catch (Exception)
			{
				;
			}
		}

		/// <summary>
		/// Renders the legend into a bitmap and round-trips it through a PNG stream. new
		/// Bitmap(loaded) copies the pixels so the image no longer depends on the stream that is
		/// disposed. The legend is then drawn over the base plot, inset 2 px from the top-right
		/// corner.
		/// </summary>
		private Bitmap GetPlotImage()
		{
			ImageFormat imageFormat = ImageFormat.Png;

			var basePlot = _plot.GetBasePlot();

			Image stabilityMeasurements = null;
			var bitmap = new Bitmap(_mspl.ClientSize.Width, _mspl.ClientSize.Height);
			_mspl.DrawToBitmap(bitmap, _mspl.ClientRectangle);
			using (var stream = new MemoryStream())
			{
				bitmap.Save(stream, imageFormat);
				using (Image loaded = Image.FromStream(stream))
					stabilityMeasurements = new Bitmap(loaded);
			}

			var finalBitmap = new Bitmap(basePlot.Width, basePlot.Height);
			using (Graphics gr = Graphics.FromImage(finalBitmap))
			{
				gr.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
				gr.SmoothingMode = DrawingTools.GraphicsSmoothingMode;

				gr.DrawImage(basePlot, 0, 0, basePlot.Width, basePlot.Height);
				gr.DrawImage(stabilityMeasurements, basePlot.Width - stabilityMeasurements.Width - 2, 2,
					stabilityMeasurements.Width, stabilityMeasurements.Height);
			}

			return finalBitmap;
		}

		/// <summary>
		/// Copies the overall plot into a new bitmap with the shared text and smoothing settings;
		/// no legend is added.
		/// </summary>
		private Bitmap GetPlotImageOverall()
		{
			ImageFormat imageFormat = ImageFormat.Png;

			var basePlot = _plotOverall.GetBasePlot();

			var finalBitmap = new Bitmap(basePlot.Width, basePlot.Height);
			using (Graphics gr = Graphics.FromImage(finalBitmap))
			{
				gr.TextRenderingHint = DrawingTools.GraphicsTextRenderingHint;
				gr.SmoothingMode = DrawingTools.GraphicsSmoothingMode;

				gr.DrawImage(basePlot, 0, 0, basePlot.Width, basePlot.Height);
			}

			return finalBitmap;
		}

		/// <summary>
		/// Loops the dialog while the user declines to overwrite and stops on OK or cancel. A .png
		/// extension is appended unless one is present in any case, so "plot" becomes "plot.png"
		/// while "plot.PNG" is kept. The file is always written into the settings'
		/// SaveImageDirectory, and the hierarchy is notified only when AddModalFile returns an
		/// item.
		/// </summary>
		public static void SavePlot(Control sender, Bitmap bmp, string title)
		{
			ModalSaveFileDlg fileSaveDlg = new ModalSaveFileDlg(MainModalForm.GetAppSettingsModal(), title);
			bool showDlgAgain = true;
			while (showDlgAgain)
			{
				DialogResult dlgResult = fileSaveDlg.ShowDialog();
				if (dlgResult == DialogResult.OK)
				{
					string filename = fileSaveDlg.GetFilename();
					if (!filename.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
					{
						filename += ".png";
					}

					string fullPath = Path.Combine(MainModalForm.GetAppSettingsModal().SaveImageDirectory, filename);

					if (File.Exists(fullPath))
					{
						string strFileExists = $"File already exists.  Would you like to overwrite?";
						if (MessageBox.Show(sender, strFileExists, "File Exists", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
						{
							continue;
						}
						// An existing file is deleted only after the user confirms, immediately
						// before the new image is written.
						File.Delete(fullPath);
					}

					bmp.Save(fullPath, ImageFormat.Png);

					var item = MainModalForm.Hierarchy_ModalProject.AddModalFile(fullPath);

					if (item != null)
					{
						CommEvents.Instance.NotifyHierarchyChanged(item.Id);
					}

					showDlgAgain = false;
				}
				else
				{
					showDlgAgain = false;
				}
			}
		}

		public void SaveSelectedMeasurements()
		{
			_dmd.SaveSelectedMeasurements();
		}

		/// <summary>
		/// Forwards the settings request to the camera display's MeasLocEP, passing this control as
		/// the sender and no event arguments.
		/// </summary>
		public void OnMeasLocSettingsRequest()
		{
			_camera.MeasLocEP.OnMeasLocSettings(this, null);
		}

		#endregion
	}
}
