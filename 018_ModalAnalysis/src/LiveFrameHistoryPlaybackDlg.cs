/*
 * Shows a list of captured frames one at a time in a picture box, with manual stepping, looped
 * timer playback, JPEG export and a red-channel histogram check of the frame's bottom quarter.
 * LoadImages stores the shared list and index, and every handler that moves the index or swaps the
 * list then calls UpdateImage. UpdateImage redraws the frame, the index-and-timestamp text and the
 * enabled state of the buttons. LoadImages must run before the other handlers, since they all read
 * the list it stores.
 */
namespace ModalAnalysis;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using CameraSupport;
using Emgu.CV;
using Emgu.CV.CvEnum;
using Emgu.CV.Structure;

public class LiveFrameHistoryPlaybackDlg : Form
{
    /// <summary>
    /// Same list object the caller passed to LoadImages, so Load Image clearing it also empties the
    /// caller's list.
    /// </summary>
    private List<ModalRawFrame> _imageList;
    /// <summary>
    /// Index of the shown frame, kept from 0 to Count - 1 by the button states and the timer's
    /// wrap.
    /// </summary>
    private int _imageIdx;
    private BandCheckResultsPopup _resultsPopup;
    private IContainer components;
    private Button btnPrev;
    private Button btnNext;
    private TextBox txtFrameNo;
    private PictureBox pbxFrame;
    private System.Windows.Forms.Timer timerPlayback;
    private CheckBox chkPlay;
    private Button btnSave;
    private Button btnBandCheck;
    private Button btnLoad;

    public LiveFrameHistoryPlaybackDlg()
    {
        this.InitializeComponent();
    }

    public void LoadImages(List<ModalRawFrame> images)
    {
        this._imageList = images;
        this._imageIdx = 0;
        this.UpdateImage();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    private void UpdateImage()
    {
        // An empty list blanks the picture, which in turn disables Save below.
        if (this._imageList.Count > 0)
        {
            this.pbxFrame.BackgroundImage = this._imageList[this._imageIdx].Image;
        }
        else
        {
            this.pbxFrame.BackgroundImage = null;
        }

        this.txtFrameNo.Text = this._imageList.Count > 0
            ? this._imageIdx + "  " + this._imageList[this._imageIdx].Created.ToString("yyyy/MM/dd HH:mm:ss.fff")
            : string.Empty;
        // Stepping is off during playback so only the timer moves the index; with 5 frames at
        // index 0, Prev is off and Next is on.
        this.btnPrev.Enabled = !this.chkPlay.Checked && (this._imageIdx > 0);
        this.btnNext.Enabled = !this.chkPlay.Checked && (this._imageIdx < this._imageList.Count - 1);
        this.btnSave.Enabled = this.pbxFrame.BackgroundImage != null;
    }

    private void btnPrev_Click(object sender, EventArgs e)
    {
        this._imageIdx--;
        this.UpdateImage();
    }

    private void btnNext_Click(object sender, EventArgs e)
    {
        this._imageIdx++;
        this.UpdateImage();
    }

    private void timerPlayback_Tick(object sender, EventArgs e)
    {
        // Wraps to the first frame after the last, so playback loops; an empty list gives Count -
        // 1 = -1 and keeps the index at 0. No Interval is set, so the Timer default of 100 ms
        // applies.
        if (this._imageIdx >= this._imageList.Count - 1)
        {
            this._imageIdx = 0;
        }
        else
        {
            this._imageIdx++;
        }

        this.UpdateImage();
    }

    private void chkPlay_CheckedChanged(object sender, EventArgs e)
    {
        if (this.chkPlay.Checked)
        {
            this.timerPlayback.Start();
        }
        else
        {
            this.timerPlayback.Stop();
        }

        this.UpdateImage();
    }

    private void btnSave_Click(object sender, EventArgs e)
    {
        if (this.pbxFrame.BackgroundImage != null)
        {
            // Named by the current index, so saving the same index again replaces the earlier
            // file.
            string baseFileName = Path.Combine(
                Environment.ExpandEnvironmentVariables("%userprofile%"),
                "Documents",
                "QUAVIREX",
                "Recordings",
                $"frame{this._imageIdx}.jpg");

            if (File.Exists(baseFileName))
            {
                File.Delete(baseFileName);
            }

            this.pbxFrame.BackgroundImage.Save(baseFileName, ImageFormat.Jpeg);
        }
    }

    private bool ImageHasBottomBand()
    {
        if (this.pbxFrame.BackgroundImage == null)
        {
            return false;
        }

        // Measures the list's frame rather than the picture box, so no drawn outline enters the
        // histogram.
        Image<Rgb, byte> image1 = ((Bitmap)this._imageList[this._imageIdx].Image).ToImage<Rgb, byte>();
        Image<Gray, byte>[] colorComponents = image1.Split();
        // Split returns one gray plane per channel in Rgb order, so index 0 is red.
        Image<Gray, byte> redColorComponent = colorComponents[0];

        int quarter = image1.Height / 4;

        // Bottom quarter lifted by one row: for a height of 480, quarter is 120 and the band
        // covers rows 359 to 478.
        Rectangle rectColorComponent = new Rectangle(0, image1.Height - quarter - 1, image1.Width, quarter);
        Image<Gray, byte> croppedColorComponent = redColorComponent.Copy(rectColorComponent);
        // The outline goes on a clone so the stored frame stays unmarked; the 8 pixel inset keeps
        // the 4 pixel pen inside the band.
        Bitmap markedImage = (Bitmap)this._imageList[this._imageIdx].Image.Clone();
        using (Graphics graph = Graphics.FromImage(markedImage))
        {
            Pen borderPen = new(Color.Red, 4f);
            graph.DrawRectangle(borderPen, Rectangle.Inflate(rectColorComponent, -8, -8));
            borderPen.Dispose();
        }

        this.pbxFrame.BackgroundImage = markedImage;

        Int32 size = croppedColorComponent.Width * croppedColorComponent.Height;
        byte[] result = new byte[size];
        croppedColorComponent.Mat.CopyTo(result);

        int[] gray = new int[256];
        for (int j = 0; j < result.Length; j++)
        {
            gray[(int)result[j]]++;
        }

        // 256 bins over 0 to 256 give one bin per byte value, so the bin counts add up to size.
        DenseHistogram hist = new(256, new RangeF(0.0f, 256.0f));
        hist.Calculate(new[] { croppedColorComponent }, false, null);

        float[] grayhist = hist.GetBinValues();

        hist.MinMax(out double[] _, out double[] _, out System.Drawing.Point[] _, out System.Drawing.Point[] _);

        if (this._resultsPopup == null)
        {
            this._resultsPopup = new BandCheckResultsPopup();
        }

        this._resultsPopup.LoadHistogram(size, grayhist);
        // ShowDialog blocks until the popup closes, and only then is the unmarked frame put back.
        this._resultsPopup.ShowDialog(this);

        this.pbxFrame.BackgroundImage = this._imageList[this._imageIdx].Image;

        return false;
    }

    private void btnBandCheck_Click(object sender, EventArgs e)
    {
        this.ImageHasBottomBand();
    }

    private void btnLoad_Click(object sender, EventArgs e)
    {
        var userDocumentsFolderPath =
            Path.Combine(Environment.ExpandEnvironmentVariables("%userprofile%"), "Documents", "QUAVIREX", "Recordings");
        var fileDlg = new OpenFileDialog
        {
            Filter = "Image Files (*.jpg)|*.jpg",
            Title = "Please locate an image file",
            InitialDirectory = userDocumentsFolderPath
        };

        if (fileDlg.ShowDialog(this) == DialogResult.OK)
        {
            // Load the selected image file
            Image tmp;
            // Image.FromFile keeps its file open while the image lives, so the pixels are copied
            // into a new Bitmap and the source is disposed.
            using (Image fileImage = Image.FromFile(fileDlg.FileName))
            {
                tmp = new Bitmap(fileImage);
            }

            this._imageList.Clear();
            this._imageList.Add(new ModalRawFrame(tmp));
            this._imageIdx = 0;

            this.UpdateImage();
        }
    }

    private void InitializeComponent()
    {
        this.components = new Container();
        this.btnPrev = new Button();
        this.btnNext = new Button();
        this.txtFrameNo = new TextBox();
        this.pbxFrame = new PictureBox();
        this.timerPlayback = new System.Windows.Forms.Timer(this.components);
        this.chkPlay = new CheckBox();
        this.btnSave = new Button();
        this.btnBandCheck = new Button();
        this.btnLoad = new Button();
        ((ISupportInitialize)this.pbxFrame).BeginInit();
        this.SuspendLayout();

        // btnPrev
        this.btnPrev.Location = new System.Drawing.Point(202, 15);
        this.btnPrev.Name = "btnPrev";
        this.btnPrev.Size = new Size(31, 23);
        this.btnPrev.TabIndex = 0;
        this.btnPrev.Text = "<";
        this.btnPrev.UseVisualStyleBackColor = true;
        this.btnPrev.Click += new EventHandler(this.btnPrev_Click);

        // btnNext
        this.btnNext.Location = new System.Drawing.Point(425, 15);
        this.btnNext.Name = "btnNext";
        this.btnNext.Size = new Size(31, 23);
        this.btnNext.TabIndex = 1;
        this.btnNext.Text = ">";
        this.btnNext.UseVisualStyleBackColor = true;
        this.btnNext.Click += new EventHandler(this.btnNext_Click);

        // txtFrameNo
        this.txtFrameNo.Location = new System.Drawing.Point(239, 16);
        this.txtFrameNo.Name = "txtFrameNo";
        this.txtFrameNo.Size = new Size(180, 20);
        this.txtFrameNo.TabIndex = 2;
        this.txtFrameNo.TextAlign = HorizontalAlignment.Center;

        // pbxFrame
        this.pbxFrame.BackgroundImageLayout = ImageLayout.Zoom;
        this.pbxFrame.Location = new System.Drawing.Point(16, 54);
        this.pbxFrame.Name = "pbxFrame";
        this.pbxFrame.Size = new Size(647, 368);
        this.pbxFrame.TabIndex = 3;
        this.pbxFrame.TabStop = false;

        // timerPlayback
        this.timerPlayback.Tick += new EventHandler(this.timerPlayback_Tick);

        // chkPlay
        this.chkPlay.AutoSize = true;
        this.chkPlay.Location = new System.Drawing.Point(128, 18);
        this.chkPlay.Name = "chkPlay";
        this.chkPlay.Size = new Size(46, 17);
        this.chkPlay.TabIndex = 4;
        this.chkPlay.Text = "Play";
        this.chkPlay.UseVisualStyleBackColor = true;
        this.chkPlay.CheckedChanged += new EventHandler(this.chkPlay_CheckedChanged);

        // btnSave
        this.btnSave.Location = new System.Drawing.Point(578, 16);
        this.btnSave.Name = "btnSave";
        this.btnSave.Size = new Size(75, 23);
        this.btnSave.TabIndex = 5;
        this.btnSave.Text = "Save Image";
        this.btnSave.UseVisualStyleBackColor = true;
        this.btnSave.Click += new EventHandler(this.btnSave_Click);

        // btnBandCheck
        this.btnBandCheck.Location = new System.Drawing.Point(480, 16);
        this.btnBandCheck.Name = "btnBandCheck";
        this.btnBandCheck.Size = new Size(75, 23);
        this.btnBandCheck.TabIndex = 6;
        this.btnBandCheck.Text = "Band Check";
        this.btnBandCheck.UseVisualStyleBackColor = true;
        this.btnBandCheck.Click += new EventHandler(this.btnBandCheck_Click);

        // btnLoad
        this.btnLoad.Location = new System.Drawing.Point(38, 16);
        this.btnLoad.Name = "btnLoad";
        this.btnLoad.Size = new Size(75, 23);
        this.btnLoad.TabIndex = 7;
        this.btnLoad.Text = "Load Image";
        this.btnLoad.UseVisualStyleBackColor = true;
        this.btnLoad.Click += new EventHandler(this.btnLoad_Click);

        // LiveFrameHistoryPlaybackDlg
        this.AutoScaleDimensions = new SizeF(6f, 13f);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new Size(678, 438);
        this.Controls.Add(this.btnLoad);
        this.Controls.Add(this.btnBandCheck);
        this.Controls.Add(this.btnSave);
        this.Controls.Add(this.chkPlay);
        this.Controls.Add(this.pbxFrame);
        this.Controls.Add(this.txtFrameNo);
        this.Controls.Add(this.btnNext);
        this.Controls.Add(this.btnPrev);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "LiveFrameHistoryPlaybackDlg";
        this.Text = "Live Frame History";
        ((ISupportInitialize)this.pbxFrame).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
