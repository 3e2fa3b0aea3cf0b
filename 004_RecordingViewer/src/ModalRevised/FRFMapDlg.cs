/*
 * Shows a grayscale map of one frequency bin from an FRF cube that FrfMapCalcs builds for the
 * recording. On Load the cube is opened for the recording's file name. If no cube exists yet, it
 * is first rendered behind the modal FRFMapProgressDlg, and then its width, height and bin count
 * are read. Each control handler writes its value into the shared fields and redraws the map. The
 * bin and scale controls change what is drawn. The ROI and orientation boxes pass a new reference
 * signal to FrfMapCalcs. Every redraw needs _frfMapCalcs and the cube dimensions, and both are set
 * only in Load.
 */
using Emgu.CV.Util;
using Emgu.CV;
using Emgu.CV.Structure;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using LorraRex;
using QUAVIREX.Shared.Controls;
using RectangleExtensions = DevExpress.XtraCharts.Native.RectangleExtensions;

namespace RecordingViewer.ModalRevised
{
    public class FRFMapDlg : Form
    {
        ImageControl _imageControl;
        ModalRecord _mr;

        FrfMapCalcs _frfMapCalcs;

        private BackgroundWorker _processThread;

        /// <summary>
        /// View state shared by the handlers: the selected bin, the cube size from GetCubeDims, the
        /// Hz per bin and the display scale.
        /// </summary>
        private int _binIndex;
        private int _frfWidth;
        private int _frfHeight;
        private int _frfBins;
        private double _deltaFreq;
        private float _scale;
        private int _numSamples;
        /// <summary>
        /// Index into OpticalTriaxList and the orientation choice; together they pick the reference
        /// signal.
        /// </summary>
        private int _roiIndex;
        private int _orientationIndex;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.NumericUpDown numBinIndex;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox tbRecording;
        private System.Windows.Forms.Panel panelImgControl;
        private System.Windows.Forms.NumericUpDown numScale;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.CheckBox cbUseStim;
        private System.Windows.Forms.ComboBox cbRoi;
        private System.Windows.Forms.ComboBox cbDataset;
        private System.Windows.Forms.Label labelSource;
        private System.Windows.Forms.Label labelSensor;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label laeblRef;
        private System.Windows.Forms.TextBox tbBinFreq;
        private System.Windows.Forms.Label label2;

        public FRFMapDlg(ModalRecord mr)
        {
            _mr = mr;
            InitializeComponent();
            _imageControl = new ImageControl( null, null, null, null, false );

            _imageControl = new ImageControl(null, null, null, string.Empty, false);
            // The control only displays the map, so zoom, pan, annotations, the grid and ROI
            // editing are turned off.
            _imageControl.AllowZoomPan = false;
            _imageControl.AllowAnnotations = false;
            _imageControl.AllowAnnotationEditing = false;
            _imageControl.AllowGrid( false );
            _imageControl.Dock = DockStyle.Fill;

            _imageControl.EnableROI(enROIMode.eNone,true);

            _imageControl.ShowRoiProperties = false;
            _imageControl.ShowRoiState = false;
            this.panelImgControl.Controls.Add( _imageControl );

            // Orientation index 0 selects the triax X signal in UpdateReference, and any other
            // index selects Y.
            this.cbDataset.DataSource = Enum.GetValues( typeof(  eModalOrientation ) );
            List<string> str = new List<string>();
            // One entry per OpticalTriax, labelled with its position, so cbRoi.SelectedIndex
            // indexes OpticalTriaxList directly.
            for( int i = 0; i < _mr.OpticalTriaxList.Count; i++ )
            {
                str.Add( i.ToString() );
            }
            this.cbRoi.DataSource = str;

                
            // Handlers are attached after the data sources are assigned, so that assignment does
            // not run UpdateReference before Load has created _frfMapCalcs.
            numBinIndex.ValueChanged += NumBinIndex_ValueChanged;


            cbRoi.SelectedIndexChanged += CbRoi_SelectedIndexChanged;
            cbDataset.SelectedIndexChanged += CbDataset_SelectedIndexChanged;
            this.Load += FRFMapDlg_Load;
        }
        private void CbDataset_SelectedIndexChanged( object sender, EventArgs e )
        {
            _orientationIndex = cbDataset.SelectedIndex;
            UpdateReference();
        }
        private void CbRoi_SelectedIndexChanged( object sender, EventArgs e )
        {
            _roiIndex = cbRoi.SelectedIndex;
            UpdateReference();
        }


        /// <summary>
        /// Owner-draw handler for a combo box whose items are Roi objects. For a 100x20 item the
        /// bounds shrink to 96x16 at (2,2), and a 16x16 square in the ROI's line colour is drawn at
        /// x=42. A null item is drawn as a red cross instead.
        /// </summary>
        public static void DrawRoiComboItem( object sender, DrawItemEventArgs e )
        {
            e.DrawBackground();

            // Disabled items get only the background.
            if( (e.State & DrawItemState.Disabled) == DrawItemState.Disabled )
            {
                return;
            }

            var rect = e.Bounds;
            if( e.Index >= 0 )
            {
                Roi roi = (Roi)((ComboBox)sender).Items[e.Index];
                if( roi != null )
                {
                    rect.Inflate( -2, -2 );
                    var center = ( rect.Left + rect.Right ) / 2;
                    var dim = Math.Min( rect.Width, rect.Height );
                    Pen p = new Pen( roi.LineColor, 2f );
                    
                    Rectangle rectRoi = new Rectangle( new Point( center - dim / 2, rect.Top ), new Size( dim, dim ) );
                    e.Graphics.DrawRectangle( p, rectRoi );
                    p.Dispose();
                }
                else
                {
                    // A zero-width GDI+ pen draws a one-pixel line.
                    Pen p = new Pen( Color.Red, 0 );
                    e.Graphics.DrawLine( p, RectangleExtensions.LeftTop( rect ), RectangleExtensions.RightBottom( rect ) );
                    e.Graphics.DrawLine( p, RectangleExtensions.RightTop( rect ), RectangleExtensions.LeftBottom( rect ) );
                    p.Dispose();
                }
            }
        
        }


        /// <summary>
        /// Shows the bin's frequency as index times spacing, so bin 10 at 2 Hz per bin shows 20.
        /// </summary>
        private void NumBinIndex_ValueChanged(object? sender, EventArgs e)
        {
            _binIndex = (int)numBinIndex.Value;
            tbBinFreq.Text = (_binIndex * _deltaFreq).ToString();
            UpdateFRFMapImage();
        }
        /// <summary>
        /// Renders the selected bin as one byte per pixel, height*width in all. FrfMapCalcs fills
        /// the buffer from the current bin and scale, and the filled buffer becomes the pixel data
        /// of a gray Emgu image.
        /// </summary>
        private void UpdateFRFMapImage()
        {
            byte[] image = new byte[_frfHeight* _frfWidth];

            _frfMapCalcs.GetFrfAtIndex( _binIndex, _scale, image );

            Image<Gray, byte> image2 = new Image<Gray, byte>( _frfWidth, _frfHeight );
            image2.Bytes = image;
            _imageControl.SetImage( default, default, image2.AsBitmap() );
        }

        private void FRFMapDlg_Load(object? sender, EventArgs e)
        {
            tbRecording.Text = _mr.Filename;

            _frfMapCalcs = new FrfMapCalcs();
            // Both branches open the cube. Only a missing cube is rendered, and the progress
            // dialog blocks modally until the render ends.
            if(_frfMapCalcs.IsCubeCreated( _mr.Filename ) )
            {
                Console.WriteLine( "Cube Found" );
                _frfMapCalcs.OpenCube( _mr.Filename );
            }
            else
            {
                Console.WriteLine( "Cube NOT Found" );
                _frfMapCalcs.OpenCube( _mr.Filename );
                FRFMapProgressDlg fRFMapProgressDlg = new FRFMapProgressDlg( _frfMapCalcs );
                fRFMapProgressDlg.RenderCube();
            }

            // These dimensions size every later image buffer, so they must be read before the
            // first redraw.
            _frfMapCalcs.GetCubeDims( out _frfWidth, out _frfHeight, out _frfBins );

            // Bins span 0 Hz up to half the sample rate, so the spacing is half the rate divided
            // by (bins - 1). For example, 1000 samples/s with 251 bins gives 500 / 250 = 2 Hz per
            // bin.
            _deltaFreq = (_mr.SampleRate / 2) / (_frfBins-1);

            // Keeps the bin selector within the cube's last index.
            numBinIndex.Maximum = _frfBins - 1;

            _scale = (float)numScale.Value;
            UpdateFRFMapImage();

        }

        /// <summary>
        /// Wired in InitializeComponent after numScale's initial value is set, so that value does
        /// not trigger a redraw before Load.
        /// </summary>
        private void numScale_ValueChanged( object sender, EventArgs e )
        {
            _scale = (float)numScale.Value;
            UpdateFRFMapImage();
        }
        /// <summary>
        /// Takes the X or Y signal of the selected triax, narrows it from double to float, passes
        /// it to FrfMapCalcs as the reference and redraws.
        /// </summary>
        private void UpdateReference()
        {
            float[]? reference;
            OpticalTriax triax = _mr.OpticalTriaxList[_roiIndex];

            if( _orientationIndex == 0 ) 
            {
                reference = Array.ConvertAll<double, float>( triax.X, x => (float)x );
            }
            else
            {
                reference = Array.ConvertAll<double, float>( triax.Y, x => (float)x );
            }

            _frfMapCalcs.SetReference( reference );
            UpdateFRFMapImage();
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Designer layout. Only numScale's handler is attached here; the other handlers are
        /// attached in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.numBinIndex = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.tbRecording = new System.Windows.Forms.TextBox();
            this.panelImgControl = new System.Windows.Forms.Panel();
            this.numScale = new System.Windows.Forms.NumericUpDown();
            this.label3 = new System.Windows.Forms.Label();
            this.cbUseStim = new System.Windows.Forms.CheckBox();
            this.cbRoi = new System.Windows.Forms.ComboBox();
            this.cbDataset = new System.Windows.Forms.ComboBox();
            this.labelSource = new System.Windows.Forms.Label();
            this.labelSensor = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.laeblRef = new System.Windows.Forms.Label();
            this.tbBinFreq = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.numBinIndex)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numScale)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // numBinIndex
            // 
            this.numBinIndex.Location = new System.Drawing.Point( 517, 34 );
            this.numBinIndex.Name = "numBinIndex";
            this.numBinIndex.Size = new System.Drawing.Size( 65, 20 );
            this.numBinIndex.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point( 476, 36 );
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size( 32, 13 );
            this.label1.TabIndex = 2;
            this.label1.Text = "Bin #";
            // 
            // tbRecording
            // 
            this.tbRecording.Enabled = false;
            this.tbRecording.Location = new System.Drawing.Point( 593, 10 );
            this.tbRecording.Name = "tbRecording";
            this.tbRecording.Size = new System.Drawing.Size( 585, 20 );
            this.tbRecording.TabIndex = 5;
            // 
            // panelImgControl
            // 
            this.panelImgControl.Location = new System.Drawing.Point( 15, 70 );
            this.panelImgControl.Name = "panelImgControl";
            this.panelImgControl.Size = new System.Drawing.Size( 1163, 655 );
            this.panelImgControl.TabIndex = 6;
            // 
            // numScale
            // 
            this.numScale.DecimalPlaces = 3;
            this.numScale.Location = new System.Drawing.Point( 517, 6 );
            this.numScale.Name = "numScale";
            this.numScale.Size = new System.Drawing.Size( 65, 20 );
            this.numScale.TabIndex = 1;
            this.numScale.Value = new decimal( new int[] { 62, 0, 0, 196608 } );
            this.numScale.ValueChanged += new System.EventHandler( this.numScale_ValueChanged );
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point( 474, 10 );
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size( 34, 13 );
            this.label3.TabIndex = 2;
            this.label3.Text = "Scale";
            // 
            // cbUseStim
            // 
            this.cbUseStim.AutoSize = true;
            this.cbUseStim.Location = new System.Drawing.Point( 117, 52 );
            this.cbUseStim.Name = "cbUseStim";
            this.cbUseStim.Size = new System.Drawing.Size( 87, 17 );
            this.cbUseStim.TabIndex = 0;
            this.cbUseStim.Text = "Use Stimulus";
            this.cbUseStim.UseVisualStyleBackColor = true;
            // 
            // cbRoi
            // 
            this.cbRoi.FormattingEnabled = true;
            this.cbRoi.Location = new System.Drawing.Point( 41, 5 );
            this.cbRoi.Name = "cbRoi";
            this.cbRoi.Size = new System.Drawing.Size( 49, 21 );
            this.cbRoi.TabIndex = 26;
            // 
            // cbDataset
            // 
            this.cbDataset.FormattingEnabled = true;
            this.cbDataset.Location = new System.Drawing.Point( 155, 5 );
            this.cbDataset.Name = "cbDataset";
            this.cbDataset.Size = new System.Drawing.Size( 65, 21 );
            this.cbDataset.TabIndex = 25;
            // 
            // labelSource
            // 
            this.labelSource.AutoSize = true;
            this.labelSource.Location = new System.Drawing.Point( 93, 7 );
            this.labelSource.Name = "labelSource";
            this.labelSource.Size = new System.Drawing.Size( 58, 13 );
            this.labelSource.TabIndex = 24;
            this.labelSource.Text = "Orientation";
            // 
            // labelSensor
            // 
            this.labelSensor.AutoSize = true;
            this.labelSensor.Location = new System.Drawing.Point( 11, 7 );
            this.labelSensor.Name = "labelSensor";
            this.labelSensor.Size = new System.Drawing.Size( 26, 13 );
            this.labelSensor.TabIndex = 23;
            this.labelSensor.Text = "ROI";
            // 
            // panel1
            // 
            this.panel1.Controls.Add( this.cbDataset );
            this.panel1.Controls.Add( this.cbRoi );
            this.panel1.Controls.Add( this.labelSensor );
            this.panel1.Controls.Add( this.labelSource );
            this.panel1.Location = new System.Drawing.Point( 117, 7 );
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size( 235, 39 );
            this.panel1.TabIndex = 27;
            // 
            // laeblRef
            // 
            this.laeblRef.AutoSize = true;
            this.laeblRef.Location = new System.Drawing.Point( 23, 10 );
            this.laeblRef.Name = "laeblRef";
            this.laeblRef.Size = new System.Drawing.Size( 57, 13 );
            this.laeblRef.TabIndex = 28;
            this.laeblRef.Text = "Reference";
            // 
            // tbBinFreq
            // 
            this.tbBinFreq.Location = new System.Drawing.Point( 593, 36 );
            this.tbBinFreq.Name = "tbBinFreq";
            this.tbBinFreq.Size = new System.Drawing.Size( 66, 20 );
            this.tbBinFreq.TabIndex = 30;
            this.tbBinFreq.Text = "0";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point( 665, 41 );
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size( 20, 13 );
            this.label2.TabIndex = 31;
            this.label2.Text = "Hz";
            // 
            // FRFMapDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size( 1190, 737 );
            this.Controls.Add( this.label2 );
            this.Controls.Add( this.tbBinFreq );
            this.Controls.Add( this.laeblRef );
            this.Controls.Add( this.panel1 );
            this.Controls.Add( this.cbUseStim );
            this.Controls.Add( this.panelImgControl );
            this.Controls.Add( this.tbRecording );
            this.Controls.Add( this.label3 );
            this.Controls.Add( this.numScale );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.numBinIndex );
            this.Name = "FRFMapDlg";
            this.Text = "FRFMapDlg";
            ((System.ComponentModel.ISupportInitialize)(this.numBinIndex)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numScale)).EndInit();
            this.panel1.ResumeLayout( false );
            this.panel1.PerformLayout();
            this.ResumeLayout( false );
            this.PerformLayout();
        }

    }

}
