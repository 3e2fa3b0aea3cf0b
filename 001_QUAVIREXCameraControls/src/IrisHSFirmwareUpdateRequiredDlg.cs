/*
 * Shows a modal warning that the camera's firmware does not match the application, and lets the
 * user either accept an available update (OK) or pick a local firmware file (Browse), with Exit
 * always offered. The constructor builds the controls, chooses the visible action button from the
 * firmware status, writes the message, and only then sets _initialized so that font and resize
 * events start re-running the layout. ApplyResponsiveLayout sizes the client area around the
 * measured message within the screen's working area and adds scroll bars when the text still does
 * not fit. Every pixel constant is a logical value scaled by the current font size over 9 points.
 */
using IxveTo.Sdk;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.CameraControls;

public class IrisHSFirmwareUpdateRequiredDlg : Form
{
    /// <summary>
    /// Logical pixels at a 9-point font; ScaleLogical multiplies each by Font.Size / 9, so at 12
    /// points the 354 baseline width becomes 472.
    /// </summary>
    private const float BaselineFontSizePoints = 9f;
    private const int BaselineClientWidth = 354;
    private const int BaselineClientHeight = 159;
    private const int OuterInset = 12;
    private const int ControlGap = 8;
    private const int MessageLeft = 60;
    private const int MessageTop = 12;
    private const int MinimumButtonWidth = 76;
    private const int MinimumButtonHeight = 27;

    private readonly string _appName;
    private readonly IrisHSFirmwareStatus _status;
    /// <summary>
    /// Stays false while InitializeComponent sets Font and ClientSize, so the OnFontChanged and
    /// OnResize calls raised there skip the layout.
    /// </summary>
    private bool _initialized;
    /// <summary>
    /// Guards against re-entry, because setting ClientSize inside ApplyResponsiveLayout raises
    /// OnResize.
    /// </summary>
    private bool _layoutInProgress;

    private System.ComponentModel.IContainer components;
    private Button buttonYes;
    private PictureBox picBoxWarning;
    private TextBox textMessage;
    private Button buttonCancel;
    private Button buttonBrowse;

    /// <summary>
    /// Set only by a successful Browse, and holds the folder of the chosen file. It stays empty
    /// when the dialog closes through OK or Exit.
    /// </summary>
    public string FirmwareDirectoryPath { get; private set; } = string.Empty;

    public IrisHSFirmwareUpdateRequiredDlg(string appName, IrisHSFirmwareStatus status)
    {
        // A null appName is accepted as empty text, but the status drives both the button choice
        // and the message.
        if (status == null) throw new ArgumentNullException(nameof(status));

        _appName = appName ?? string.Empty;
        _status = status;

        InitializeComponent();
        Initialize();
        _initialized = true;
        ApplyResponsiveLayout();
    }

    private void Initialize()
    {
        bool fwAvailable = _status.FwAvailable;

        // Exactly one of OK and Browse is visible and reachable by Tab. Both sit in the same spot
        // left of Exit.
        buttonYes.Visible = fwAvailable;
        buttonBrowse.Visible = !fwAvailable;
        buttonYes.TabStop = fwAvailable;
        buttonBrowse.TabStop = !fwAvailable;
        textMessage.Text = BuildMessage();
        ApplyResponsiveLayout();
    }

    /// <summary>
    /// Uses CRLF breaks, which a multiline TextBox needs to start new lines. When the server cannot
    /// be reached, one extra line is added before the Browse instruction.
    /// </summary>
    private string BuildMessage()
    {
        string message =
            $"The firmware on your Iris MA camera ({_status.CamVersion}) is NOT\r\n" +
            $"compatible with this version of {_appName}." + "\r\n" +
            "Compatible camera firmware ";

        if (_status.FwAvailable)
        {
            return message +
                $"({_status.ServerVersion}) is available." + "\r\n" + "\r\n" +
                "Would you like to install it now?" + "\r\n" +
                "Click 'OK' to install or 'Exit' to close the app.";
        }

        message += "was not found.";
        if (!_status.CanReachServer)
            message += "\r\n" + "\r\n" + "The update server cannot be reached.";

        return message + "\r\n" + "\r\n" +
               "Click 'Browse' to upload firmware from a local file or 'Exit' to close the app.";
    }

    private void IrisHSFirmwareUpdateRequiredDlg_Shown(object sender, EventArgs e)
    {
        // With focus on Exit, pressing Enter right away closes with DialogResult.Cancel rather
        // than starting an install or a browse.
        buttonCancel.Focus();
    }

    private void ButtonBrowse_Click(object sender, EventArgs e)
    {
        var (result, filePath) = SelectFirmwareFile();
        // A cancelled file dialog leaves this dialog open and the path empty.
        if (result != DialogResult.OK)
            return;

        if (string.IsNullOrWhiteSpace(filePath))
        {
            ShowInvalidFirmwarePathMessage();
            return;
        }

        // Only the containing directory is kept. DialogResult is set here because the Browse
        // button has no DialogResult of its own.
        FirmwareDirectoryPath = System.IO.Path.GetDirectoryName(filePath);
        DialogResult = DialogResult.OK;
        Close();
    }

    /// <summary>
    /// Virtual so a derived class can supply the result and path without showing a real dialog.
    /// </summary>
    protected virtual (DialogResult, string) SelectFirmwareFile()
    {
        using var fileDialog = new OpenFileDialog();
        fileDialog.InitialDirectory = Environment.ExpandEnvironmentVariables(@"%userprofile%\Documents\QUAVIREX");
        fileDialog.Title = "Select Iris HS Firmware File";
        fileDialog.Filter = "Firmware Files (*.tar.xz)|*.tar.xz";

        return (fileDialog.ShowDialog(), fileDialog.FileName);
    }

    protected virtual void ShowInvalidFirmwarePathMessage()
    {
        MessageBox.Show(
            "Must select a valid firmware file.",
            "Invalid Firmware Path",
            MessageBoxButtons.OK,
            MessageBoxIcon.Warning);
    }

    protected override void OnFontChanged(EventArgs e)
    {
        base.OnFontChanged(e);
        if (_initialized)
            ApplyResponsiveLayout();
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        if (_initialized)
            ApplyResponsiveLayout();
    }

    // No OnDpiChanged override: Mono's Windows Forms lacks it and the form would not load. A DPI
    // change rescales the form, and OnResize then applies the layout again.

    private void ApplyResponsiveLayout()
    {
        // Returns at once when re-entered, or when called before InitializeComponent has created
        // the text box.
        if (_layoutInProgress || textMessage == null)
            return;

        _layoutInProgress = true;
        try
        {
            int inset = ScaleLogical(OuterInset);
            int gap = ScaleLogical(ControlGap);
            int messageLeft = ScaleLogical(MessageLeft);
            int messageTop = inset;
            int baselineClientWidth = ScaleLogical(BaselineClientWidth);
            int baselineClientHeight = ScaleLogical(BaselineClientHeight);

            // OK and Browse share one width, the larger of their preferred widths, never below the
            // scaled 76 minimum. All three buttons share the tallest height.
            int buttonWidth = Math.Max(
                ScaleLogical(MinimumButtonWidth),
                Math.Max(
                    buttonYes.GetPreferredSize(Size.Empty).Width,
                    buttonBrowse.GetPreferredSize(Size.Empty).Width));
            int cancelWidth = Math.Max(
                ScaleLogical(MinimumButtonWidth),
                buttonCancel.GetPreferredSize(Size.Empty).Width);
            int buttonHeight = Math.Max(
                ScaleLogical(MinimumButtonHeight),
                Math.Max(
                    Math.Max(
                        buttonYes.GetPreferredSize(Size.Empty).Height,
                        buttonBrowse.GetPreferredSize(Size.Empty).Height),
                    buttonCancel.GetPreferredSize(Size.Empty).Height));

            int maximumClientHeight = GetMaximumClientHeight(baselineClientHeight);
            int maximumClientWidth = GetMaximumClientWidth(baselineClientWidth);
            // Unwrapped message width, used to widen the form so lines wrap less, up to the screen
            // limit.
            int messageTargetWidth = MeasureMessageWidth();
            int targetClientWidth = Math.Max(ClientSize.Width, baselineClientWidth);

            // A pass that changes ClientSize re-measures at the new width, since wrapping and
            // height depend on it. The first pass whose result matches the current size places the
            // controls and returns.
            for (int passIndex = 0; passIndex < 3; passIndex++)
            {
                int textWidth = Math.Max(1, targetClientWidth - messageLeft - inset);
                textMessage.WordWrap = true;
                textMessage.ScrollBars = ScrollBars.None;

                int textHeight = MeasureMessageHeight(textWidth, reserveVerticalScrollBar: false);
                int buttonTop = messageTop + textHeight + gap;
                // At 9 points the buttons need 60 + 76 + 8 + 76 + 12 = 232, below the 354
                // baseline. So at the default font only the message width can widen the form.
                int contentWidth = Math.Max(
                    baselineClientWidth,
                    Math.Max(
                        messageLeft + messageTargetWidth + inset,
                        messageLeft + buttonWidth + gap + cancelWidth + inset));
                int contentHeight = buttonTop + buttonHeight + inset;
                // For example, at 9 points a 140-pixel message gives 12 + 140 + 8 + 27 + 12 = 199.
                // That value is then clamped between the baseline height and the screen limit.
                int targetClientHeight = Math.Min(
                    maximumClientHeight,
                    Math.Max(baselineClientHeight, contentHeight));
                int newClientWidth = Math.Min(
                    maximumClientWidth,
                    Math.Max(targetClientWidth, contentWidth));

                if (newClientWidth != ClientSize.Width || targetClientHeight != ClientSize.Height)
                {
                    ClientSize = new Size(newClientWidth, targetClientHeight);
                    // The next pass reads back the width the form actually took rather than the
                    // one requested.
                    targetClientWidth = ClientSize.Width;
                    continue;
                }

                // This is smaller than the text only when the height was capped by the screen
                // limit.
                int availableHeight = Math.Max(
                    ScaleLogical(1),
                    ClientSize.Height - messageTop - gap - buttonHeight - inset);
                // When the text cannot fit at this width even with wrapping, wrapping is turned
                // off, and the horizontal bar's height is added to the text height.
                bool needsHorizontalScrollBar = textMessage.GetPreferredSize(
                    new Size(textWidth, 0)).Width > textWidth;
                if (needsHorizontalScrollBar)
                {
                    textMessage.WordWrap = false;
                    textHeight += SystemInformation.HorizontalScrollBarHeight;
                }

                bool needsVerticalScrollBar = textHeight > availableHeight;
                if (needsVerticalScrollBar)
                {
                    // Re-measured with room for the vertical bar, since the narrower width may
                    // wrap into more lines. The box is then clipped to availableHeight and
                    // scrolls.
                    textHeight = MeasureMessageHeight(
                        textWidth,
                        reserveVerticalScrollBar: true);
                }

                int visibleTextHeight = Math.Min(textHeight, availableHeight);
                textMessage.ScrollBars = needsHorizontalScrollBar && needsVerticalScrollBar
                    ? ScrollBars.Both
                    : needsHorizontalScrollBar
                        ? ScrollBars.Horizontal
                        : needsVerticalScrollBar
                            ? ScrollBars.Vertical
                            : ScrollBars.None;
                textMessage.SetBounds(
                    messageLeft,
                    messageTop,
                    textWidth,
                    visibleTextHeight);

                // Centres the icon beside the visible text, but never above the message top. Its
                // left edge and size keep the designer values.
                int warningTop = messageTop + Math.Max(
                    0,
                    (visibleTextHeight - picBoxWarning.Height) / 2);
                picBoxWarning.SetBounds(
                    picBoxWarning.Left,
                    warningTop,
                    picBoxWarning.Width,
                    picBoxWarning.Height);

                // Buttons go one gap below the visible, possibly clipped, text rather than below
                // its full measured height.
                int layoutButtonTop = messageTop + visibleTextHeight + gap;
                buttonYes.SetBounds(messageLeft, layoutButtonTop, buttonWidth, buttonHeight);
                buttonBrowse.SetBounds(messageLeft, layoutButtonTop, buttonWidth, buttonHeight);
                buttonCancel.SetBounds(
                    messageLeft + buttonWidth + gap,
                    layoutButtonTop,
                    cancelWidth,
                    buttonHeight);
                return;
            }
        }
        finally
        {
            // Cleared in finally, so an exception does not block every later layout.
            _layoutInProgress = false;
        }
    }

    /// <summary>
    /// Returns the largest of three values. One is the TextRenderer height wrapped at the width,
    /// less padding, a scaled 4 and any scroll bar width, plus a scaled 8. Another is the text
    /// box's preferred height plus a scaled 2. The floor is a scaled 32.
    /// </summary>
    private int MeasureMessageHeight(int width, bool reserveVerticalScrollBar)
    {
        int verticalScrollBarWidth = reserveVerticalScrollBar
            ? SystemInformation.VerticalScrollBarWidth
            : 0;
        int availableWidth = Math.Max(
            1,
            width - verticalScrollBarWidth - textMessage.Padding.Horizontal - ScaleLogical(4));
        Size measured = TextRenderer.MeasureText(
            textMessage.Text ?? string.Empty,
            textMessage.Font,
            new Size(availableWidth, int.MaxValue),
            TextFormatFlags.NoPadding |
                TextFormatFlags.NoPrefix |
                TextFormatFlags.WordBreak);
        Size preferred = textMessage.GetPreferredSize(new Size(width, 0));
        int multilinePadding = ScaleLogical(8);
        int height = Math.Max(
            ScaleLogical(32),
            Math.Max(measured.Height + multilinePadding, preferred.Height + ScaleLogical(2)));
        return height;
    }

    private int MeasureMessageWidth()
    {
        Size singleLineSize = TextRenderer.MeasureText(
            textMessage.Text ?? string.Empty,
            textMessage.Font,
            Size.Empty,
            TextFormatFlags.NoPadding | TextFormatFlags.NoPrefix);
        Size preferred = textMessage.GetPreferredSize(Size.Empty);
        // The measurement has no width limit, so the result is about the widest line's width plus
        // a scaled 4 margin.
        return Math.Max(ScaleLogical(1), Math.Max(singleLineSize.Width, preferred.Width) + ScaleLogical(4));
    }

    /// <summary>
    /// Keeps the whole window, frame included, inside the working area less a scaled 16, but never
    /// below the baseline. If the screen lookup throws, no limit applies.
    /// </summary>
    private int GetMaximumClientHeight(int minimumHeight)
    {
        try
        {
            Rectangle workingBounds = Screen.FromControl(this).WorkingArea;
            int frameHeight = Math.Max(0, Height - ClientSize.Height);
            return Math.Max(minimumHeight, workingBounds.Height - frameHeight - ScaleLogical(16));
        }
        catch (Exception)
        {
            return int.MaxValue;
        }
    }

    /// <summary>
    /// Works like the height limit, applied across the width.
    /// </summary>
    private int GetMaximumClientWidth(int minimumWidth)
    {
        try
        {
            Rectangle workingBounds = Screen.FromControl(this).WorkingArea;
            int frameWidth = Math.Max(0, Width - ClientSize.Width);
            return Math.Max(minimumWidth, workingBounds.Width - frameWidth - ScaleLogical(16));
        }
        catch (Exception)
        {
            return int.MaxValue;
        }
    }

    private int ScaleLogical(int value)
    {
        float fontScale = Font.Size / BaselineFontSizePoints;
        // Falls back to 1 for an invalid or non-positive ratio. Results are rounded and at least
        // 1, so ScaleLogical(8) at 10 points gives round(8.89) = 9.
        if (float.IsNaN(fontScale) || float.IsInfinity(fontScale) || fontScale <= 0f)
            fontScale = 1f;
        return Math.Max(1, (int)Math.Round(value * fontScale));
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
            components.Dispose();

        base.Dispose(disposing);
    }

    /// <summary>
    /// Sets up the controls at the 9-point baseline. The positions and sizes set here are replaced
    /// by ApplyResponsiveLayout once the constructor runs.
    /// </summary>
    private void InitializeComponent()
    {
        buttonYes = new Button();
        picBoxWarning = new PictureBox();
        textMessage = new TextBox();
        buttonCancel = new Button();
        buttonBrowse = new Button();

        ((System.ComponentModel.ISupportInitialize)picBoxWarning).BeginInit();
        SuspendLayout();

        buttonYes.AccessibleName = "Install firmware";
        buttonYes.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        buttonYes.AutoSize = true;
        buttonYes.DialogResult = DialogResult.OK;
        buttonYes.Location = new Point(60, 120);
        buttonYes.Margin = new Padding(0);
        buttonYes.MinimumSize = new Size(76, 27);
        buttonYes.Name = "buttonYes";
        buttonYes.Size = new Size(76, 27);
        buttonYes.TabIndex = 0;
        buttonYes.Text = "OK";
        buttonYes.UseVisualStyleBackColor = true;

        picBoxWarning.Anchor = AnchorStyles.Top | AnchorStyles.Left;
        picBoxWarning.Image = global::QUAVIREX.CameraControls.Properties.Resources.warning;
        picBoxWarning.Location = new Point(12, 42);
        picBoxWarning.Margin = new Padding(0);
        picBoxWarning.Name = "picBoxWarning";
        picBoxWarning.Size = new Size(40, 40);
        picBoxWarning.SizeMode = PictureBoxSizeMode.CenterImage;
        picBoxWarning.TabIndex = 1;
        picBoxWarning.TabStop = false;

        textMessage.AccessibleName = "Firmware compatibility message";
        textMessage.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        textMessage.AutoSize = false;
        textMessage.BorderStyle = BorderStyle.None;
        textMessage.Location = new Point(60, 12);
        textMessage.Margin = new Padding(0);
        textMessage.Multiline = true;
        textMessage.Name = "textMessage";
        textMessage.ReadOnly = true;
        textMessage.ScrollBars = ScrollBars.None;
        textMessage.Size = new Size(282, 100);
        textMessage.TabIndex = 2;
        textMessage.TabStop = false;
        textMessage.WordWrap = true;

        buttonCancel.AccessibleName = "Exit";
        buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        buttonCancel.AutoSize = true;
        buttonCancel.DialogResult = DialogResult.Cancel;
        buttonCancel.Location = new Point(144, 120);
        buttonCancel.Margin = new Padding(0);
        buttonCancel.MinimumSize = new Size(76, 27);
        buttonCancel.Name = "buttonCancel";
        buttonCancel.Size = new Size(76, 27);
        buttonCancel.TabIndex = 1;
        buttonCancel.Text = "Exit";
        buttonCancel.UseVisualStyleBackColor = true;

        buttonBrowse.AccessibleName = "Browse for firmware";
        buttonBrowse.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        buttonBrowse.AutoSize = true;
        buttonBrowse.Location = new Point(60, 120);
        buttonBrowse.Margin = new Padding(0);
        buttonBrowse.MinimumSize = new Size(76, 27);
        buttonBrowse.Name = "buttonBrowse";
        buttonBrowse.Size = new Size(76, 27);
        buttonBrowse.TabIndex = 0;
        buttonBrowse.Text = "Browse";
        buttonBrowse.UseVisualStyleBackColor = true;
        buttonBrowse.Visible = false;
        buttonBrowse.Click += ButtonBrowse_Click;

        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = buttonCancel;
        ClientSize = new Size(354, 159);
        ControlBox = false;
        Controls.Add(buttonCancel);
        Controls.Add(textMessage);
        Controls.Add(picBoxWarning);
        Controls.Add(buttonYes);
        Controls.Add(buttonBrowse);
        Font = new Font("Segoe UI", 9F, FontStyle.Regular, GraphicsUnit.Point, 0);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Margin = new Padding(4, 5, 4, 5);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "IrisHSFirmwareUpdateRequiredDlg";
        StartPosition = FormStartPosition.CenterParent;
        Text = "Incompatible Camera Firmware";

        Shown += IrisHSFirmwareUpdateRequiredDlg_Shown;

        ((System.ComponentModel.ISupportInitialize)picBoxWarning).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
