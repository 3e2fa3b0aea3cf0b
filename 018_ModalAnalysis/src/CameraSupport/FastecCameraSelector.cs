using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QUAVIREX.Common.UI;

namespace ModalAnalysis.CameraSupport
{
    /// <summary>
    /// Lets the user pick one of several cameras found on the network: a list of their names,
    /// models and serial numbers, a Refresh button that asks the owner (RefreshCameraList) to list
    /// them again through SetUp, and OK / Cancel. SelectedIndex is the chosen row, -1 for none.
    /// </summary>
    public class FastecCameraSelector : Form
    {
        private ListView _listCameras;
        private Button _buttonRefresh;
        private Button _buttonOK;
        private Button _buttonCancel;

        public event CameraEventHandler RefreshCameraList;

        public FastecCameraSelector()
        {
            Text = "Select Camera";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(440, 230);

            _listCameras = new ListView
            {
                Name = "listCameras",
                Location = new Point(12, 12),
                Size = new Size(416, 170),
                View = View.Details,
                FullRowSelect = true,
                MultiSelect = false,
                HideSelection = false
            };
            _listCameras.Columns.Add("Name", 160);
            _listCameras.Columns.Add("Model", 130);
            _listCameras.Columns.Add("Serial Number", 120);
            _listCameras.SelectedIndexChanged += (s, e) => _buttonOK.Enabled = SelectedIndex >= 0;
            _listCameras.DoubleClick += (s, e) => { if (SelectedIndex >= 0) { DialogResult = DialogResult.OK; } };

            _buttonRefresh = new Button { Name = "buttonRefresh", Text = "Refresh", Location = new Point(12, 194), Size = new Size(80, 25) };
            _buttonRefresh.Click += (s, e) => RefreshCameraList?.Invoke(this);
            _buttonOK = new Button { Name = "buttonOK", Text = "OK", Location = new Point(262, 194), Size = new Size(80, 25), DialogResult = DialogResult.OK, Enabled = false };
            _buttonCancel = new Button { Name = "buttonCancel", Text = "Cancel", Location = new Point(348, 194), Size = new Size(80, 25), DialogResult = DialogResult.Cancel };

            Controls.Add(_listCameras);
            Controls.Add(_buttonRefresh);
            Controls.Add(_buttonOK);
            Controls.Add(_buttonCancel);
            AcceptButton = _buttonOK;
            CancelButton = _buttonCancel;
        }

        /// <summary>
        /// Lists the cameras, one row each from the three parallel lists; the selection is cleared.
        /// </summary>
        public void SetUp(List<string> names, List<string> models, List<string> serials)
        {
            if (InvokeRequired)
            {
                Invoke(new Action(() => SetUp(names, models, serials)));
                return;
            }
            _listCameras.BeginUpdate();
            _listCameras.Items.Clear();
            for (int i = 0; i < names.Count; i++)
            {
                _listCameras.Items.Add(new ListViewItem(new string[] { names[i], models[i], serials[i] }));
            }
            _listCameras.EndUpdate();
            _buttonOK.Enabled = false;
        }

        public int SelectedIndex
        {
            get { return _listCameras.SelectedIndices.Count > 0 ? _listCameras.SelectedIndices[0] : -1; }
        }
    }
}
