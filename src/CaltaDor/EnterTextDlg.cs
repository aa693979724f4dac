using System;
using System.Drawing;
using System.Windows.Forms;


namespace CaltaDor
{
    /// <summary>
    /// Asks for the caption line under the picture and its size
    /// </summary>
    public class EnterTextDlg : System.Windows.Forms.Form
    {
        private VALRADORPictureBox  mPictureBox;        // Picture box whose caption size is edited
        private string              mText;              // Caption returned by GetText

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="text">The current caption, shown for editing</param>
        /// <param name="pictureBox">The picture box that draws the caption</param>
        /// <param name="owner">The window the dialog opens over</param>
        public EnterTextDlg(string text, VALRADORPictureBox pictureBox, MainWindow owner)
        {
            InitializeComponent();
            mText = text;
            mPictureBox = pictureBox;
            CaptionBox.Text = text;
            SizeBox.Value = pictureBox.GetFontSize();
            // Owner makes CenterParent open the dialog over the main window.
            this.Owner = owner;
        }

        /// <summary>
        /// Gives the caption entered, or the one the dialog was opened with if it was cancelled
        /// </summary>
        public string GetText()
        {
            return mText;
        }

        private void OkButton_Click(object sender, EventArgs e)
        {
            mText = CaptionBox.Text;
            mPictureBox.ChangeFontSize((int)SizeBox.Value);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.CaptionBox = new System.Windows.Forms.TextBox();
            this.SizeLabel = new System.Windows.Forms.Label();
            this.SizeBox = new System.Windows.Forms.NumericUpDown();
            this.OkButton = new System.Windows.Forms.Button();
            this.CancelButton1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.SizeBox)).BeginInit();
            this.SuspendLayout();
            // 
            // CaptionBox
            // 
            this.CaptionBox.Location = new System.Drawing.Point(12, 12);
            this.CaptionBox.Name = "CaptionBox";
            this.CaptionBox.Size = new System.Drawing.Size(360, 20);
            this.CaptionBox.TabIndex = 0;
            // 
            // SizeLabel
            // 
            this.SizeLabel.AutoSize = true;
            this.SizeLabel.Location = new System.Drawing.Point(12, 45);
            this.SizeLabel.Name = "SizeLabel";
            this.SizeLabel.Text = "Size";
            // 
            // SizeBox
            // 
            // Below 2 the font size worked out from the band height would be 0.
            this.SizeBox.Location = new System.Drawing.Point(60, 43);
            this.SizeBox.Minimum = new decimal(2);
            this.SizeBox.Maximum = new decimal(200);
            this.SizeBox.Name = "SizeBox";
            this.SizeBox.Size = new System.Drawing.Size(60, 20);
            this.SizeBox.TabIndex = 1;
            // 
            // OkButton
            // 
            this.OkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OkButton.Location = new System.Drawing.Point(216, 75);
            this.OkButton.Name = "OkButton";
            this.OkButton.Size = new System.Drawing.Size(75, 23);
            this.OkButton.TabIndex = 2;
            this.OkButton.Text = "OK";
            this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
            // 
            // CancelButton1
            // 
            this.CancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton1.Location = new System.Drawing.Point(297, 75);
            this.CancelButton1.Name = "CancelButton1";
            this.CancelButton1.Size = new System.Drawing.Size(75, 23);
            this.CancelButton1.TabIndex = 3;
            this.CancelButton1.Text = "Cancel";
            // 
            // EnterTextDlg
            // 
            this.AcceptButton = this.OkButton;
            this.CancelButton = this.CancelButton1;
            this.ClientSize = new System.Drawing.Size(384, 110);
            this.Controls.Add(this.CaptionBox);
            this.Controls.Add(this.SizeLabel);
            this.Controls.Add(this.SizeBox);
            this.Controls.Add(this.OkButton);
            this.Controls.Add(this.CancelButton1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EnterTextDlg";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Enter Text";
            ((System.ComponentModel.ISupportInitialize)(this.SizeBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Windows Form Designer generated code
        private System.Windows.Forms.TextBox CaptionBox;
        private System.Windows.Forms.Label SizeLabel;
        private System.Windows.Forms.NumericUpDown SizeBox;
        private System.Windows.Forms.Button OkButton;
        private System.Windows.Forms.Button CancelButton1;
        #endregion
    }
}
