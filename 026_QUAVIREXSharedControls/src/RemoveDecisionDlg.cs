/*
 * Asks the user how to remove one or more hierarchy items: links only, or links together with
 * files. The constructor picks single or multiple wording from the list count. It chooses the two
 * option texts from the first item's type and puts the configured job keyword into them. It also
 * takes the warning image from the image provider. The OK and Cancel buttons close the dialog
 * through their DialogResult settings, and the caller then reads the choice from GetRemoveType.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Hierarchy;
using QUAVIREX.Shared.Controls.Properties;

namespace QUAVIREX.Shared.Controls
{
    public class RemoveDecisionDlg : System.Windows.Forms.Form
    {
        #region Constants
        private const string SPACE = " ";
        #endregion  // Constants

        #region Fields
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelRemoveSingle;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.RadioButton rbDeleteLinks;
        private System.Windows.Forms.RadioButton rbDeleteLinksAndFiles;
        private System.Windows.Forms.PictureBox pictureBoxExclamation;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelItemRemoveName;
        private System.Windows.Forms.Label labelRemoveMultiple;
        #endregion  // Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveDecisionDlg"/> class.
        /// </summary>
        /// <param name="itemsToDelete">The items to delete.</param>
        /// <param name="hip">The hip.</param>
        /// <param name="appSettingsShared">The application settings shared.</param>
        public RemoveDecisionDlg(List<IItem> itemsToDelete, HierarchyImageProvider hip, AppSettingsShared appSettingsShared)
        {
            InitializeComponent();

            // Exactly one item shows its name under the single-item text; two or more items show
            // the multiple-items text with no names.
            if (itemsToDelete.Count == 1)
            {
                this.labelRemoveSingle.Visible = true;
                this.labelItemRemoveName.Visible = true;
                this.labelRemoveMultiple.Visible = false;
                this.labelItemRemoveName.Text = itemsToDelete[0].Name;
            }
            else
            {
                this.labelRemoveSingle.Visible = false;
                this.labelItemRemoveName.Visible = false;
                this.labelRemoveMultiple.Visible = true;
            }

            // The option wording follows the first item only, so a mixed selection is worded by
            // its first element; the list must hold at least one item or this index throws.
            IItem referenceItem = itemsToDelete[0];

            string keyword = appSettingsShared.JobKeyword;
            // Each occurrence of this default text in the resource strings is replaced with
            // JobKeyword; String.Replace is case-sensitive and replaces every match, not just the
            // first.
            string defaultCollection = AppSettingsShared.DEFAULT_COLLECTION_TEXT;

            if ((referenceItem.Type == enItemType.File) || 
                (referenceItem.Type == enItemType.Image))
            {
                string deleteLinkOnly = Resources.ID_DeleteFile_LinkOnly;
                deleteLinkOnly = deleteLinkOnly.Replace(defaultCollection, keyword);
                rbDeleteLinks.Text = deleteLinkOnly;
                string deleteLinkAndFiles = Resources.ID_DeleteFile_LinkAndFiles;
                deleteLinkAndFiles = deleteLinkAndFiles.Replace(defaultCollection, keyword);
                rbDeleteLinksAndFiles.Text = deleteLinkAndFiles;
            }
            else if (referenceItem.Type == enItemType.Job)
            {
                string deleteJobLinkOnly = Resources.ID_DeleteJob_LinksOnly;
                deleteJobLinkOnly = deleteJobLinkOnly.Replace(defaultCollection, keyword);
                rbDeleteLinks.Text = deleteJobLinkOnly;
                string deleteJobLinkAndFiles = Resources.ID_DeleteJob_LinksAndFiles;
                deleteJobLinkAndFiles = deleteJobLinkAndFiles.Replace(defaultCollection, keyword);
                rbDeleteLinksAndFiles.Text = deleteJobLinkAndFiles;
            }
            else
            {
                // Any other item type uses generic hierarchy texts with no keyword substitution.
                rbDeleteLinks.Text = Resources.ID_DeleteHierarchyItem_LinksOnly;
                rbDeleteLinksAndFiles.Text = Resources.ID_DeleteHierarchyItem_LinksAndFiles;
            }

            ImageList images = hip.GetLargeImages();
            // The provider's large image list must hold at least 11 images for this index to work.
            pictureBoxExclamation.Image = images.Images[10]; // Exclamation mark
        }
        #endregion  // Constructors

        #region Methods
        #region Public Methods

        /// <summary>
        /// Gets the remove type.
        /// </summary>
        /// <returns></returns>
        public enRemoveType GetRemoveType()
        {
            // rbDeleteLinks starts checked in the designer, so a dialog the user never touched
            // returns JustLinks.
            if (this.rbDeleteLinksAndFiles.Checked)
                return (enRemoveType.WithFiles);

            return (enRemoveType.JustLinks);
        }
        #endregion  // Public Methods
        #endregion  // Methods

        #region Methods -- Framework Generated

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelRemoveSingle = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.rbDeleteLinks = new System.Windows.Forms.RadioButton();
            this.rbDeleteLinksAndFiles = new System.Windows.Forms.RadioButton();
            this.pictureBoxExclamation = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.labelItemRemoveName = new System.Windows.Forms.Label();
            this.labelRemoveMultiple = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxExclamation)).BeginInit();
            this.SuspendLayout();
            // 
            // labelRemoveSingle
            // 
            this.labelRemoveSingle.AutoSize = true;
            this.labelRemoveSingle.Location = new System.Drawing.Point(8, 12);
            this.labelRemoveSingle.Name = "labelRemoveSingle";
            this.labelRemoveSingle.Size = new System.Drawing.Size(280, 13);
            this.labelRemoveSingle.TabIndex = 0;
            this.labelRemoveSingle.Text = "You have asked to remove an item from the hierarchy:";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(443, 166);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = false;
            // 
            // buttonOK
            // 
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(362, 166);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 2;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = false;
            // 
            // rbDeleteLinks
            // 
            this.rbDeleteLinks.Checked = true;
            this.rbDeleteLinks.Location = new System.Drawing.Point(25, 85);
            this.rbDeleteLinks.Name = "rbDeleteLinks";
            this.rbDeleteLinks.Size = new System.Drawing.Size(423, 35);
            this.rbDeleteLinks.TabIndex = 3;
            this.rbDeleteLinks.TabStop = true;
            this.rbDeleteLinks.Text = "?";
            this.rbDeleteLinks.UseVisualStyleBackColor = true;
            // 
            // rbDeleteLinksAndFiles
            // 
            this.rbDeleteLinksAndFiles.Location = new System.Drawing.Point(25, 120);
            this.rbDeleteLinksAndFiles.Name = "rbDeleteLinksAndFiles";
            this.rbDeleteLinksAndFiles.Size = new System.Drawing.Size(423, 34);
            this.rbDeleteLinksAndFiles.TabIndex = 4;
            this.rbDeleteLinksAndFiles.Text = "?";
            this.rbDeleteLinksAndFiles.UseVisualStyleBackColor = true;
            // 
            // pictureBoxExclamation
            // 
            this.pictureBoxExclamation.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pictureBoxExclamation.Location = new System.Drawing.Point(454, 61);
            this.pictureBoxExclamation.Name = "pictureBoxExclamation";
            this.pictureBoxExclamation.Size = new System.Drawing.Size(64, 64);
            this.pictureBoxExclamation.TabIndex = 5;
            this.pictureBoxExclamation.TabStop = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(8, 65);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(108, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Would you like to...";
            // 
            // labelItemRemoveName
            // 
            this.labelItemRemoveName.AutoSize = true;
            this.labelItemRemoveName.Location = new System.Drawing.Point(22, 34);
            this.labelItemRemoveName.Name = "labelItemRemoveName";
            this.labelItemRemoveName.Size = new System.Drawing.Size(12, 13);
            this.labelItemRemoveName.TabIndex = 7;
            this.labelItemRemoveName.Text = "?";
            // 
            // labelRemoveMultiple
            // 
            this.labelRemoveMultiple.AutoSize = true;
            this.labelRemoveMultiple.Location = new System.Drawing.Point(8, 12);
            this.labelRemoveMultiple.Name = "labelRemoveMultiple";
            this.labelRemoveMultiple.Size = new System.Drawing.Size(314, 13);
            this.labelRemoveMultiple.TabIndex = 8;
            this.labelRemoveMultiple.Text = "You have asked to remove multiple items from the hierarchy.";
            // 
            // RemoveDecisionDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.ClientSize = new System.Drawing.Size(530, 201);
            this.Controls.Add(this.labelRemoveMultiple);
            this.Controls.Add(this.labelItemRemoveName);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.pictureBoxExclamation);
            this.Controls.Add(this.rbDeleteLinksAndFiles);
            this.Controls.Add(this.rbDeleteLinks);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelRemoveSingle);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "RemoveDecisionDlg";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Remove Item From Hierarchy";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxExclamation)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
        #endregion  // Methods -- Framework Generated

    }
}
