/*
 * Asks whether to define regions before a map is created: Define Regions closes the dialog with
 * DialogResult.Yes and the create button closes it with No. SetMapName puts the map name into the
 * title, the message and the button text, so it is called before the dialog is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUAVIREX.Shared.Controls {
   public class RegionsForMapDlg : Form {
      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.Button btnDefineRegion;
      private System.Windows.Forms.Button btnCreateMap;
      private TextBox txtMessage;

      public RegionsForMapDlg() {
         // Required designer support
         InitializeComponent();
      }
      /// <summary>
      /// String.Replace substitutes each "XXXXXX" in all three texts; a second call finds none left
      /// and changes nothing.
      /// </summary>
      public void SetMapName(string mapName) {
         this.Text = this.Text.Replace( "XXXXXX", mapName);
         txtMessage.Text = txtMessage.Text.Replace("XXXXXX", mapName);
         btnCreateMap.Text = btnCreateMap.Text.Replace("XXXXXX", mapName);
      }

      /// <summary>
      /// Clean up any resources being used.
      /// </summary>
      protected override void Dispose( bool disposing ) {
         if(disposing && components != null) {
            components.Dispose();
         }
         base.Dispose( disposing );
      }

      #region Windows Form Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify 
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
          this.btnDefineRegion = new System.Windows.Forms.Button();
          this.btnCreateMap = new System.Windows.Forms.Button();
          this.txtMessage = new System.Windows.Forms.TextBox();
          this.SuspendLayout();
          // 
          // btnDefineRegion
          // 
          this.btnDefineRegion.DialogResult = System.Windows.Forms.DialogResult.Yes;
          this.btnDefineRegion.Location = new System.Drawing.Point(30, 95);
          this.btnDefineRegion.Name = "btnDefineRegion";
          this.btnDefineRegion.Size = new System.Drawing.Size(145, 34);
          this.btnDefineRegion.TabIndex = 0;
          this.btnDefineRegion.Text = "Define Regions";
          this.btnDefineRegion.UseVisualStyleBackColor = true;
          // 
          // btnCreateMap
          // 
          this.btnCreateMap.DialogResult = System.Windows.Forms.DialogResult.No;
          this.btnCreateMap.Location = new System.Drawing.Point(237, 95);
          this.btnCreateMap.Name = "btnCreateMap";
          this.btnCreateMap.Size = new System.Drawing.Size(172, 34);
          this.btnCreateMap.TabIndex = 1;
          this.btnCreateMap.Text = "Create XXXXXX Map";
          this.btnCreateMap.UseVisualStyleBackColor = true;
          // 
          // txtMessage
          // 
          this.txtMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
          this.txtMessage.CausesValidation = false;
          this.txtMessage.Location = new System.Drawing.Point(30, 31);
          this.txtMessage.Multiline = true;
          this.txtMessage.Name = "txtMessage";
          this.txtMessage.ReadOnly = true;
          this.txtMessage.Size = new System.Drawing.Size(402, 58);
          this.txtMessage.TabIndex = 3;
          this.txtMessage.Text = "Would you like to define regions for spectral calculations\r\nbefore creating the XX" +
    "XXXX map?";
          // 
          // RegionsForMapDlg
          // 
          this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 20F);
          this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
          this.ClientSize = new System.Drawing.Size(446, 154);
          this.ControlBox = false;
          this.Controls.Add(this.txtMessage);
          this.Controls.Add(this.btnCreateMap);
          this.Controls.Add(this.btnDefineRegion);
          this.Font = new System.Drawing.Font("Segoe UI", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
          this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
          this.MaximizeBox = false;
          this.MinimizeBox = false;
          this.Name = "RegionsForMapDlg";
          this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
          this.Text = "Preparing XXXXXX Map";
          this.ResumeLayout(false);
          this.PerformLayout();

      }
      #endregion
   }
}
