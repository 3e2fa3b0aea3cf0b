/*
 * Renders one LogicBlock of a boolean rule tree as a WinForms panel: a toggle that picks AND or
 * OR, Add Rule and Add Group buttons, a Delete button on nested blocks, and one child control per
 * entity. Each LogicElement gets a BooleanLogicRow, and each LogicBlock gets a nested
 * BooleanLogicBlock built recursively by the same constructor. The owner's delegates are handed
 * unchanged to every level, so a click anywhere in the tree reaches the same handlers. The Resize
 * handler stacks the children and, for nested blocks, sets the block's own height from GetHeight,
 * which adds up the children's heights. Paint draws the border and connector lines, and toggle
 * changes write the operator straight back into the LogicBlock.
 */
using DevExpress.XtraEditors;
using QUAVIREX.Common;
using QUAVIREX.Common.ComplexTriggers;
using QUAVIREX.Shared.Controls;
using QUAVIREX.Shared.Controls.Logic_Control;
using QUAVIREX.Shared.Controls.Properties;

namespace LogicControlLibrary
{
    using Hierarchy;

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;

    /// <summary>
    /// Implements ILogicUIControl so that a parent block can ask it for its height through
    /// GetHeight, the same way it asks a row.
    /// </summary>
    public class BooleanLogicBlock : UserControl, ILogicUIControl
    {
        #region Constructors

        /// <summary>
        /// A null backColor marks the top-level block, which gets no Delete button and no painted
        /// border, and keeps its own height. Nested blocks always receive a color derived from
        /// their parent's.
        /// </summary>
        public BooleanLogicBlock(
            LogicBlock lb,
            Color? backColor,
            ImageList logicImages,
            List<SensorBase> listSensors,
            AddRuleDelegate ard,
            AddGroupDelegate agd,
            AddSensorDelegate asd,
            RemoveSensorDelegate rsd,
            DeleteElementDelegate ded,
            AcquireDataDelegate add,
            bool isEnabled,
            enLogicContainerType containterType)
        {
            // Runs first so that labelAnd, labelOr and the Paint and Resize handlers exist. Resize
            // can fire in here, before listDynamicControls is set, and the handler checks for
            // that.
            this.InitializeComponent();

            this._lb = lb;
            this._containterType = containterType;

            // A null block gives null entities, and the constructor then stops early with only the
            // buttons showing.
            List<ILogicEntity> entities = this._lb?.GetListEntities();

            if (backColor != null)
            {
                this._outerControl = false;
                this.BackColor = (Color)backColor;
            }
            else
            {
                this._outerControl = true;
                // Default cream color for the top-level block, which replaces the Bisque set by
                // the designer code.
                this.BackColor = Color.FromArgb(252, 247, 232);
            }

            this._logicImages = logicImages;
            // Cached for Paint and built from BackColor as it stands at this point. A later change
            // to BackColor does not update it.
            this._backColorBrush = new SolidBrush(this.BackColor);

            this._ard = ard;
            this._agd = agd;
            this._ded = ded;
            this._asd = asd;
            this._rsd = rsd;
            this._add = add;
            this._isEnabled = isEnabled;

            // The text is hidden because labelAnd at x 7 and labelOr at x 111 sit on either side
            // of the switch at x 40.
            this._ts = new ToggleSwitch();
            this._ts.Properties.ShowText = false;
            this._ts.Location = new Point(40, 4);
            ((DevExpress.XtraEditors.BaseEdit)(this._ts)).EditValueChanged += this.toggleSwitch_EditValueChanged; 
            this._ts.Enabled = this._isEnabled;
            this.Controls.Add(this._ts);
            
            // Tag holds the LogicBlock so that the click handler can pass it on to the delegate.
            // Images[0] to [2] are slices of the strip that the container loads. The Font
            // initializer also assigns this control's own Font.
            this._buttonAddRule = new Button
                                     {
                                         Text = "Add Rule",
                                         TextAlign = ContentAlignment.MiddleRight,
                                         Size = new Size(85, 25),
                                         FlatAppearance = { BorderColor = LogicColors.GreenBorder },
                                         BackgroundImageLayout = ImageLayout.Center,
                                         ForeColor = Color.White,
                                         BackColor = LogicColors.Green,
                                         FlatStyle = FlatStyle.Flat,
                                         BackgroundImage = this._logicImages.Images[0],
                                         Tag = lb,
                                         Font = this.Font = new Font("Microsoft Sans Serif", 8.25F),
                                         Enabled = this._isEnabled
                                     };
            this._buttonAddRule.Click += this.buttonAddRule_Click;
            this.Controls.Add(this._buttonAddRule);

            // add a button for adding groups
            this._buttonAddGroup = new Button
                                       {
                                           Text = "Add Group",
                                           TextAlign = ContentAlignment.MiddleRight,
                                           Size = new Size(85, 25),
                                           FlatAppearance = { BorderColor = LogicColors.GreenBorder },
                                           BackgroundImageLayout = ImageLayout.Center,
                                           ForeColor = Color.White,
                                           BackColor = LogicColors.Green,
                                           FlatStyle = FlatStyle.Flat,
                                           BackgroundImage = this._logicImages.Images[1],
                                           Tag = lb,
                                           Font = this.Font = new Font("Microsoft Sans Serif", 8.25F),
                                           Enabled = this._isEnabled
                                       };
            this._buttonAddGroup.Click += this.buttonAddGroup_Click;
            this.Controls.Add(this._buttonAddGroup);

            // add a button for deleting blocks
            if (!this._outerControl)
            {
                // Only nested blocks can be deleted. For the top-level block _buttonDelete stays
                // null, and LayoutControls checks for that.
                this._buttonDelete = new Button
                                         {
                                             Text = "Delete",
                                             Size = new Size(85, 25),
                                             FlatAppearance =
                                                 {
                                                     BorderColor =
                                                         LogicColors
                                                         .RedBorder
                                                 },
                                             BackgroundImageLayout =
                                                 ImageLayout.Center,
                                             ForeColor = Color.White,
                                             BackColor = LogicColors.Red,
                                             FlatStyle = FlatStyle.Flat,
                                             BackgroundImage =
                                                 this._logicImages.Images[2],
                                             Tag = lb,
                                             Enabled = this._isEnabled
                                         };
                this._buttonDelete.Click += this.buttonDelete_Click;
                this.Controls.Add(this._buttonDelete);
            }

            // Set only here, after the buttons exist. The Resize handler treats null as "not yet
            // built".
            this.listDynamicControls = new List<Control>();

            if (entities == null)
            {
                this.HideControls();

                return;
            }

            // Children are added in entity order, which is also their top-to-bottom order.
            // Entities of any other type are skipped.
            foreach (ILogicEntity item in entities)
            {
                if (item is LogicElement)
                {
                    BooleanLogicRow dynamicControl = new BooleanLogicRow(
                        item as LogicElement,
                        listSensors,
                        this._logicImages,
                        this._asd,
                        this._rsd,
                        this._ded,
                        this._add,
                        this._isEnabled,
                        this._containterType);
                    this.listDynamicControls.Add(dynamicControl);
                    this.Controls.Add(dynamicControl);
                }
                else if (item is LogicBlock)
                {
                    // Each nesting level darkens green by 5 and blue by 15. For example
                    // (252,247,232) becomes (252,242,217), then (252,237,202) one level deeper.
                    Color subColor = Color.FromArgb(
                        this.BackColor.R,
                        this.BackColor.G - 5,
                        this.BackColor.B - 15);

                    BooleanLogicBlock dynamicControl = new BooleanLogicBlock(item as LogicBlock,
                                                                             subColor,
                                                                             this._logicImages,
                                                                             listSensors,
                                                                             this._ard,
                                                                             this._agd,
                                                                             this._asd,
                                                                             this._rsd,
                                                                             this._ded,
                                                                             this._add,
                                                                             this._isEnabled,
                                                                             this._containterType);
                    // Starting size only. LayoutControls later sets the width from the parent, and
                    // the block's own Resize sets its height from GetHeight.
                    dynamicControl.MinimumSize = new Size(850, 80);
                    dynamicControl.Size = new Size(850, 80);
                    this.listDynamicControls.Add(dynamicControl);
                    this.Controls.Add(dynamicControl);
                }
            }

            // The operator toggle shows only when there are at least two entities. An EditValue of
            // true means Or. If this assignment raises EditValueChanged, the handler writes the
            // same operator back to _lb.
            if (entities.Count > 1)
            {
                 ((DevExpress.XtraEditors.BaseEdit)(this._ts)).EditValue = _lb.LogicOperator == enComplexTriggerLogicOperator.Or;
                 this._ts.Visible = true;
            }
            else
            {
                // With a single entity the AND/OR choice is hidden, which also suppresses the
                // connector lines in Paint.
                this.HideControls();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// 0x02000000 is WS_EX_COMPOSITED. Windows then paints this window and its children
        /// double-buffered, which reduces flicker while nested blocks resize.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams parms = base.CreateParams;
                parms.ExStyle |= 0x02000000;
                return parms;
            }
        }

        #endregion

        #region Methods

        private void HideControls()
        {
            this.labelAnd.Visible = false;
            this.labelOr.Visible = false;
            this._ts.Visible = false;
        }

        /// <summary>
        /// Right-aligns the buttons in the top row and stacks the children below it. Worked example
        /// at width 700 for a nested block: Delete goes to x 605, offset becomes 100, Add Group
        /// goes to 515 and Add Rule to 425. For the top-level block, Add Group goes to 605 and Add
        /// Rule to 515.
        /// </summary>
        private void LayoutControls()
        {
            int y = VERT_PAD;
            int offset = HORZ_PAD + 5;
            
            if (this._buttonDelete != null)
            {
                this._buttonDelete.Location
                    = new Point(this.ClientSize.Width - 85 - offset, y);
                offset += 90;
            }

            // Used for Add Rule when there is no Add Group button. Otherwise it is replaced so
            // that Add Rule sits 90 px to the left of Add Group.
            int x = this.ClientSize.Width - offset - 85;
            
            if (this._buttonAddGroup != null)
            {
                this._buttonAddGroup.Location
                    = new Point(this.ClientSize.Width - offset - 85, y);
                x = this.ClientSize.Width - offset - 85 - 90;
            }

            this._buttonAddRule.Location = new Point(x, y);

            // Children start at y 35, below the button row, and are indented 25 px. Each following
            // child begins its height plus 5 px further down.
            int tsOffset = 35;
            int indent = 25;
            foreach (Control ctrl in this.listDynamicControls)
            {
                int width = this.ClientSize.Width - indent - HORZ_PAD;

                if (ctrl as BooleanLogicRow != null) // LogicRow
                {
                    var row = ctrl as BooleanLogicRow;

                    // Rows are 35 px tall, or 50 px while their own horizontal scrollbar is
                    // showing, to leave room for it.
                    ctrl.Size = row.HorizontalScroll.Visible
                                    ? new Size(width, 50)
                                    : new Size(width, 35);
                    
                }
                else if (ctrl as BooleanLogicBlock != null)
                {
                    var blocks = ctrl as BooleanLogicBlock;

                    // Setting Size on a nested block raises that block's Resize, which runs its
                    // own LayoutControls and resets its height from its own GetHeight.
                    ctrl.Size = blocks.HorizontalScroll.Visible
                                    ? new Size(width, ctrl.Height + HORZ_PAD + 5)
                                    : new Size(width, ctrl.Height);
                }
                else
                {
                    ctrl.Size = new Size(width, ctrl.Height);
                }

                ctrl.Location = new Point(indent, tsOffset);
                tsOffset += ctrl.Height + VERT_PAD;
            }

            // The top-level block keeps the size its host gives it. A nested block's height
            // follows its content.
            if (!this._outerControl)
            {
                this.Height = this.GetHeight(); 
            }
        }
        #endregion

        #region ILogicUIControl Members
        /// <summary>
        /// Returns 45 px for the header plus each child's reported height, with 5 px between
        /// children. For example, two children reporting 35 each give 45 + 35 + 5 + 35 = 120. The
        /// as-cast requires every control in listDynamicControls to implement ILogicUIControl.
        /// </summary>
        public int GetHeight()
        {
            int height = VERT_PAD + 40;

            for (int i = 0; i < this.listDynamicControls.Count; i++)
            {
                Control ctrl = this.listDynamicControls[i];
                height += (ctrl as ILogicUIControl).GetHeight();

                if (i < this.listDynamicControls.Count - 1)
                {
                    height += VERT_PAD;
                }
            }

            return height;
        }
        #endregion

        #region EventHandlers

        private void BooleanLogicBlock_Resize(object sender, EventArgs e)
        {
            // LayoutControls changes the height of nested blocks, which raises Resize again. This
            // flag stops that from recursing. Mono scales the control inside InitializeComponent, before
            // the constructor has made the buttons and child list: nothing to lay out yet.
            if (this._processing || this.listDynamicControls == null)
            {
                return;
            }

            // The finally block clears the guard even when layout throws, so later resizes are not
            // ignored.
            try
            {
                this._processing = true;

                this.Invalidate();

                // Child Locations are client coordinates and shift with the scroll position.
                // Resetting the scroll to 0 keeps LayoutControls from building the current scroll
                // offset into the positions it sets.
                if (this.VerticalScroll.Visible && this.VerticalScroll.Value > 0)
                {
                    this.VerticalScroll.Value = 0;
                }

                if (this.HorizontalScroll.Visible && this.HorizontalScroll.Value > 0)
                {
                    this.HorizontalScroll.Value = 0;
                }

                this.LayoutControls();
            }
            finally
            {
                this._processing = false;
            }
        }

        /// <summary>
        /// Only nested blocks fill and frame themselves. The top-level block relies on its
        /// BackColor.
        /// </summary>
        private void BooleanLogicBlock_Paint(object sender, PaintEventArgs e)
        {
            if (!this._outerControl)
            {
                e.Graphics.FillRectangle(this._backColorBrush, 0, 0, this.Width - 1, this.Height - 1);
                e.Graphics.DrawRectangle(_borderPen, 0, 0, this.Width - 1, this.Height - 1);
            }

            if (this._ts.Visible)
            {
                // Frames the AND/toggle/OR area, 133 by 25 px, only while labelAnd is at least
                // partly inside the client area.
                if (GetVisibleRectangle(this, labelAnd) != Rectangle.Empty)
                {
	                e.Graphics.DrawRectangle(_togglePen, new Rectangle(HORZ_PAD-1, VERT_PAD-2, 133, 25));
                }

                for (int i = 0; i < this.listDynamicControls.Count; i++)
                {
                    Control ctrl = this.listDynamicControls[i] as Control;

                    // Children scrolled fully out of view get no connector.
                    if (GetVisibleRectangle(this, ctrl) == Rectangle.Empty)
                    {
                        continue;
                    }

                    int y = ctrl.Location.Y + (ctrl.Height / 2);
                    // Draws a vertical line at x 13 from y 29 (5 × 5 + 4) down to the middle of
                    // the child, then a horizontal line to just left of the child. For example, a
                    // child at y 35 that is 35 px tall is joined at y 52, and with the 25 px
                    // indent the line ends at x 24.
                    e.Graphics.DrawLine(_togglePen, new Point(13, (VERT_PAD * 5) + 4), new Point(13, y));
                    e.Graphics.DrawLine(_togglePen, new Point(13, y), new Point(ctrl.Location.X - 1, y));
                }
            }
        }

        /// <summary>
        /// The block comes from the Tag set in the constructor. In BooleanLogicContainer, _ard is
        /// OnAddRule, which edits the model and rebuilds the entire tree, replacing this control.
        /// </summary>
        private void buttonAddRule_Click(object sender, EventArgs e)
        {
            LogicBlock block = (sender as Button)?.Tag as LogicBlock;
            this._ard.Invoke(block);
        }

        private void buttonAddGroup_Click(object sender, EventArgs e)
        {
            LogicBlock block = (sender as Button)?.Tag as LogicBlock;
            this._agd.Invoke(block);
        }

        /// <summary>
        /// Passes the container type along so that the receiver can reload and notify the host for
        /// the right kind of container.
        /// </summary>
        private void buttonDelete_Click(object sender, EventArgs e)
        {
            ILogicEntity block = (sender as Button)?.Tag as LogicBlock;
            this._ded.Invoke(block, this._containterType);
        }

        /// <summary>
        /// Unboxes EditValue as bool, so true maps to Or and false to And, matching how the
        /// constructor sets it.
        /// </summary>
        private void toggleSwitch_EditValueChanged(object sender, EventArgs e)
        {
            this._lb.LogicOperator = (bool)(((DevExpress.XtraEditors.BaseEdit)(this._ts)).EditValue) ? enComplexTriggerLogicOperator.Or : enComplexTriggerLogicOperator.And;
        }

        /// <summary>
        /// Returns the part of the child's bounds that lies inside the parent's client area.
        /// Rectangle.Intersect yields Rectangle.Empty when the two do not overlap.
        /// </summary>
        private static Rectangle GetVisibleRectangle(ScrollableControl sc, Control child)
        {
            Rectangle r = child.Bounds;
            r.Intersect(sc.ClientRectangle);
            return r;
        }
        #endregion

        #region Non-Serialized Private Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.
        ///                 </param><filterpriority>2</filterpriority>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelAnd = new System.Windows.Forms.Label();
            this.labelOr = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelAnd
            // 
            this.labelAnd.AutoSize = true;
            this.labelAnd.Location = new System.Drawing.Point(7, 9);
            this.labelAnd.Name = "labelAnd";
            this.labelAnd.Size = new System.Drawing.Size(30, 13);
            this.labelAnd.TabIndex = 0;
            this.labelAnd.Text = "AND";
            // 
            // labelOr
            // 
            this.labelOr.AutoSize = true;
            this.labelOr.Location = new System.Drawing.Point(111, 9);
            this.labelOr.Name = "labelOr";
            this.labelOr.Size = new System.Drawing.Size(23, 13);
            this.labelOr.TabIndex = 1;
            this.labelOr.Text = "OR";
            // 
            // BooleanLogicBlock
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Bisque;
            this.Controls.Add(this.labelOr);
            this.Controls.Add(this.labelAnd);
            this.MinimumSize = new System.Drawing.Size(700, 150);
            this.Name = "BooleanLogicBlock";
            this.Size = new System.Drawing.Size(700, 150);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.BooleanLogicBlock_Paint);
            this.Resize += new System.EventHandler(this.BooleanLogicBlock_Resize);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Non-Serialized Private Fields
        private enLogicContainerType _containterType;
        private ToggleSwitch _ts;
        private Button _buttonAddRule;
        private Button _buttonAddGroup;
        private Button _buttonDelete;

        private LogicBlock _lb;
        private ImageList _logicImages;
        private IContainer components;
        private List<Control> listDynamicControls = null;
        /// <summary>
        /// Static, so one pen is shared by every block instance and is never disposed per instance.
        /// </summary>
        private static Pen _borderPen = new Pen(new SolidBrush(Color.FromArgb(220, 200, 150)));
        private static Pen _togglePen = new Pen(new SolidBrush(Color.FromArgb(204, 204, 204)));
        /// <summary>
        /// True only for the top-level block, whose constructor received a null backColor.
        /// </summary>
        private bool _outerControl = false;

        private AddRuleDelegate _ard;
        private AddGroupDelegate _agd;
        private DeleteElementDelegate _ded;
        private AddSensorDelegate _asd;
        private RemoveSensorDelegate _rsd;
        private AcquireDataDelegate _add;

        /// <summary>
        /// Used for both gaps and offsets. For example, HORZ_PAD + 5 gives the 10 px right margin
        /// in LayoutControls.
        /// </summary>
        private const int VERT_PAD = 5;
        private const int HORZ_PAD = 5;

        private Brush _backColorBrush = null;
        bool _isEnabled = false;
        private Label labelAnd;
        private Label labelOr;
        /// <summary>
        /// Re-entry guard for BooleanLogicBlock_Resize, held for the whole of one layout pass.
        /// </summary>
        private bool _processing;
        #endregion
    }
}
