/*
 * Edits an IPv4 address as four centred text boxes with bold dot labels between them. Every box
 * sends TextChanged to one shared handler. That handler clears non-numeric text and clamps values
 * above 255 to "255". It moves focus onward once a box holds three characters, and it caches the
 * parsed octet in the matching ip field. The two public properties read and write the address
 * through the boxes' text, not the cached fields: the byte getter reparses all four boxes, and the
 * string property is built on it. A property setter that changes a box's text runs the handler for
 * that box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using System.Drawing;

namespace GigEConfigurator
{
    /// <summary>
    /// The layout is fixed: four 45-pixel boxes at x = 0, 56, 113 and 168 inside a 216 by 28
    /// control.
    /// </summary>
    public class IPAddressControl : UserControl
    {
        #region Private Components

        /// <summary>
        /// Text boxes to hold the IP address bytes
        /// </summary>
        private System.Windows.Forms.TextBox txtIP4;
        private System.Windows.Forms.TextBox txtIP3;
        private System.Windows.Forms.TextBox txtIP2;
        /// <summary>
        /// txtIP1 holds the first octet. The getter places it at index 0 of the address bytes, so
        /// it is the leftmost number shown.
        /// </summary>
        private System.Windows.Forms.TextBox txtIP1;

        /// <summary>
        /// Labels to hold the dots in between the bytes
        /// </summary>
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;

        /// <summary>
        /// Cleans up UC resources for IPAddressControl UC.
        /// </summary>
        /// <param name="disposing">True if managed resources
        /// should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            // The null check is needed because components starts as null.
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// This method is called by the constructor to initialize
        /// the components of the control.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtIP1 = new System.Windows.Forms.TextBox();
            this.txtIP2 = new System.Windows.Forms.TextBox();
            this.txtIP3 = new System.Windows.Forms.TextBox();
            this.txtIP4 = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
             // 
            // txtIP1
            // 
            this.txtIP1.Location = new System.Drawing.Point( 0, 3 );
            this.txtIP1.Name = "txtIP1";
            this.txtIP1.Size = new System.Drawing.Size( 45, 20 );
            this.txtIP1.TabIndex = 4;
            this.txtIP1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtIP1.TextChanged += new System.EventHandler( OnTextChange );

            // 
            // txtIP2
            // 
            this.txtIP2.Location = new System.Drawing.Point( 56, 3 );
            this.txtIP2.Name = "txtIP2";
            this.txtIP2.Size = new System.Drawing.Size( 45, 20 );
            this.txtIP2.TabIndex = 5;
            this.txtIP2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtIP2.TextChanged += new System.EventHandler( OnTextChange );

            // 
            // txtIP3
            // 
            this.txtIP3.Location = new System.Drawing.Point( 113, 3 );
            this.txtIP3.Name = "txtIP3";
            this.txtIP3.Size = new System.Drawing.Size( 45, 20 );
            this.txtIP3.TabIndex = 6;
            this.txtIP3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtIP3.TextChanged += new System.EventHandler( OnTextChange );

            // 
            // txtIP4
            // 
            this.txtIP4.Location = new System.Drawing.Point( 168, 3 );
            this.txtIP4.Name = "txtIP4";
            this.txtIP4.Size = new System.Drawing.Size( 45, 20 );
            this.txtIP4.TabIndex = 7;
            this.txtIP4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtIP4.TextChanged += new System.EventHandler( OnTextChange );

            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font( "Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold,
                System.Drawing.GraphicsUnit.Point, ( (System.Byte)( 0 ) ) );
            this.label1.Location = new System.Drawing.Point( 42, 1 );
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size( 19, 25 );
            this.label1.TabIndex = 8;
            this.label1.Text = ".";

            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font( "Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold,
                System.Drawing.GraphicsUnit.Point, ( (System.Byte)( 0 ) ) );
            this.label2.Location = new System.Drawing.Point( 99, 1 );
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size( 19, 25 );
            this.label2.TabIndex = 9;
            this.label2.Text = ".";

            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font( "Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold,
                System.Drawing.GraphicsUnit.Point, ( (System.Byte)( 0 ) ) );
            this.label3.Location = new System.Drawing.Point( 155, 1 );
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size( 19, 25 );
            this.label3.TabIndex = 10;
            this.label3.Text = ".";

            // 
            // IPAddressControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add( this.txtIP4 );
            this.Controls.Add( this.txtIP3 );
            this.Controls.Add( this.txtIP2 );
            this.Controls.Add( this.txtIP1 );
            this.Controls.Add( this.label1 );
            this.Controls.Add( this.label3 );
            this.Controls.Add( this.label2 );
            this.Name = "IPAddressControl";
            this.Size = new System.Drawing.Size( 216, 28 );
            this.ResumeLayout( false );
            this.PerformLayout();
        }
        #endregion

        #region Public Functions
        //Member variables

        // Variable storing the internal components of this control
        private System.ComponentModel.IContainer components = null;

        // System.Byte to hold the value of each byte
        private Byte ip1 = 0;
        /// <summary>
        /// These cached octets are written by OnTextChange on accepted input. The IPAddressInByte
        /// getter also overwrites them through its out parameters.
        /// </summary>
        private Byte ip2 = 0;
        private Byte ip3 = 0;
        private Byte ip4 = 0;

        /// <summary>
        /// Constructor for this control
        /// Contains the InitializeComponent for the control as
        /// well as the initialization of the text boxes
        /// </summary>
        public IPAddressControl()
        {
            // InitializeComponent must run first, since it creates the text boxes used below and
            // attaches their handlers.
            InitializeComponent();

            txtIP1.Text.Trim();
            txtIP2.Text.Trim();
            txtIP3.Text.Trim();
            txtIP4.Text.Trim();
        }

        /// <summary>
        /// Sets the IP address of the control
        /// </summary>
        public IPAddress IPAddressInByte
        {
            get
            {
                //From Text-Boxes
                if( Byte.TryParse( txtIP1.Text, out ip1 ) &&
                    Byte.TryParse( txtIP2.Text, out ip2 ) &&
                    Byte.TryParse( txtIP3.Text, out ip3 ) &&
                    Byte.TryParse( txtIP4.Text, out ip4 ) )
                {
                    // The byte order is the display order, so boxes 10, 0, 0, 5 give 10.0.0.5.
                    Byte[] b = { ip1, ip2, ip3, ip4 };
                    return new IPAddress( b );
                }
                else
                    return IPAddress.None;
            }

            set
            {
                IPAddress ipaddr = (IPAddress)value;
                // Each byte goes to one box in order. A box whose text actually changes raises
                // TextChanged, which also updates the cached ip field.
                Byte[] address = ipaddr.GetAddressBytes();
                //Map to text-boxes
                txtIP1.Text = address[0].ToString();
                txtIP2.Text = address[1].ToString();
                txtIP3.Text = address[2].ToString();
                txtIP4.Text = address[3].ToString();
            }
        }

        /// <summary>
        /// Takes a string input. The string is processed into four parts (bytes) depending on
        /// the positions of the '.' in the string. It is then mapped to the appropriate text box
        /// </summary>
        public string IPAddressInString
        {
            get
            {
                return IPAddressInByte.ToString();
            }
            set
            {
                string ipaddr = value;

                try
                {
                    string[] address = ipaddr.Split( '.' );

                    txtIP1.Text = address[0];
                    txtIP2.Text = address[1];
                    txtIP3.Text = address[2];
                    txtIP4.Text = address[3];
                }
                catch
                {
                    // Any exception, including one from a null value, resets all four boxes to
                    // "0".
                    txtIP1.Text = "0";
                    txtIP2.Text = "0";
                    txtIP3.Text = "0";
                    txtIP4.Text = "0";
                }

            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Function that is called when ever any of the text boxes
        /// are changed. This helps in the validation of the values
        /// enetered in the text boxes and checks for overflow in any
        /// of the fields
        /// </summary>
        private void OnTextChange( Object sender, EventArgs e )
        {
            // This handler also runs for text changes it makes itself. Writing "255" or clearing a
            // box re-enters it for the same box before the outer call continues.
            int val = 0;
            int whichTextBox = 0;
          
            Byte byteValue = 0;

            // The sender is matched by reference. If it is none of the four boxes, whichTextBox
            // stays 0 and no case runs.
            if( sender.Equals( txtIP1 ) ) whichTextBox = 1;
            if( sender.Equals( txtIP2 ) ) whichTextBox = 2;
            if( sender.Equals( txtIP3 ) ) whichTextBox = 3;
            if( sender.Equals( txtIP4 ) ) whichTextBox = 4;

            switch( whichTextBox ) // Checks for overflow in textbox values and trims extra characters
            {
                case 1: // Text entered in textbox # 1
                    // Text such as "1a" or a lone "-" fails Int32 parsing and empties the box.
                    // "-5" parses but fails val >= 0 below, so its text and ip1 are left as they
                    // are.
                    if( !Int32.TryParse( txtIP1.Text, out val ) )
                    {
                        txtIP1.Text = string.Empty;
                    }
                    else
                    {
                        if( txtIP1.Text.Length > 3 )
                        {
                            txtIP1.Text.Remove( 3 );
                        }
                        
                        if( ( txtIP1.Text.Length > 0 ) && ( val >= 0 ) )
                        {
                            // For example, typing "300" gives val 300. The box is rewritten to
                            // "255", which re-enters the handler, and ip1 ends up as 255.
                            if( val > 255 )
                            {
                                txtIP1.Text = "255";
                                val = 255;
                            }

                            // Three characters, such as "192" or the clamped "255", select and
                            // focus the next box so typing carries on there.
                            if( txtIP1.Text.Length == 3 )
                            {
                                txtIP2.SelectAll();
                                txtIP2.Focus();
                            }

                            // After the clamp the text holds a value from 0 to 255, so this Byte
                            // parse gives the octet that is cached.
                            Byte.TryParse( txtIP1.Text, out byteValue );
                            ip1 = byteValue;
                            break;
                        }
                        break;
                    }
                    break;

                // Box 2 follows the same steps as box 1, with focus moving on to box 3.
                case 2: // Text entered in textbox # 2
                    if( !Int32.TryParse( txtIP2.Text, out val ) )
                    {
                        txtIP2.Text = string.Empty;
                    }
                    else
                    {
                        if( txtIP2.Text.Length > 3 )
                        {
                            txtIP2.Text.Remove( 3 );
                        }

                        if( ( txtIP2.Text.Length > 0 ) && ( val >= 0 ) )
                        {
                            if( val > 255 )
                            {
                                txtIP2.Text = "255";
                                val = 255;
                            }
                            if( txtIP2.Text.Length == 3 )
                            {
                                txtIP3.SelectAll();
                                txtIP3.Focus();
                            }

                            Byte.TryParse( txtIP2.Text, out byteValue );
                            ip2 = byteValue;
                            break;
                        }
                        break;
                    }
                    break;
                // Box 3 follows the same steps, with focus moving on to box 4.
                case 3: // Text entered in textbox # 3
                    if( !Int32.TryParse( txtIP3.Text, out val ) )
                    {
                        txtIP3.Text = string.Empty;
                    }
                    else
                    {
                        if( txtIP3.Text.Length > 3 )
                        {
                            txtIP3.Text.Remove( 3 );
                        }
                        
                        if( ( txtIP3.Text.Length > 0 ) && ( val >= 0 ) )
                        {
                            if( val > 255 )
                            {
                                txtIP3.Text = "255";
                                val = 255;
                            }

                            if( txtIP3.Text.Length == 3 )
                            {
                                txtIP4.SelectAll();
                                txtIP4.Focus();
                            }
                            Byte.TryParse( txtIP3.Text, out byteValue );
                            ip3 = byteValue;
                            break;
                        }
                        break;
                    }

                    break;
                // Box 4 is the last box, so it has no focus step; otherwise it matches the other
                // cases.
                case 4: // Text entered in texbox # 4
                    if( !Int32.TryParse( txtIP4.Text, out val ) )
                    {
                        txtIP4.Text = string.Empty;
                    }
                    else
                    {
                        if( txtIP4.Text.Length > 3 )
                        {
                            txtIP4.Text.Remove( 3 );
                        }

                        if( ( txtIP4.Text.Length > 0 ) && ( val >= 0 ) )
                        {
                            if( val > 255 )
                            {
                                txtIP4.Text = "255";
                                val = 255;
                            }
                            Byte.TryParse( txtIP4.Text, out byteValue );
                            ip4 = byteValue;
                            break;
                        }
                        break;
                    }

                    break;
            }
        }
        #endregion
    }
}
