/*
 * Shows a fixed dialog and, once it appears, runs the Converter with its progress bar, ending with
 * DialogResult Abort on failure or OK after the optional success message.
 */
using System;
using System.Windows.Forms;

namespace RastConv
{
	//Progress of the conversion, which runs when the window is shown
	internal class ProgressForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label label1;

		public Converter Converter;
		public bool SuccessDialogOff;		//No message after successful conversion

		public ProgressForm(Converter converter)
		{
			InitializeComponent();
			Converter = converter;
		}

		private void InitializeComponent()
		{
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(12, 32);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(300, 20);
			this.progressBar.Step = 1;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Text = "Trwa konwersja rastra...";
			// 
			// ProgressForm
			// 
			this.ClientSize = new System.Drawing.Size(324, 64);
			this.ControlBox = false;
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "ProgressForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "RastConv";
			this.Shown += new System.EventHandler(this.ProgressForm_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void ProgressForm_Shown(object sender, System.EventArgs e)
		{
			// Paints the window before the conversion blocks the UI thread.
			Refresh();
			if (!Converter.Convert(progressBar))
			{
				// Setting DialogResult closes a form shown with ShowDialog.
				DialogResult = DialogResult.Abort;
				return;
			}
			if (!SuccessDialogOff)
			{
				MessageBox.Show(this, "Konwersja rastra zakończona pomyślnie.", "RastConv", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
			}
			DialogResult = DialogResult.OK;
		}
	}
}
