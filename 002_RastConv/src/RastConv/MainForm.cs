/*
 * A Windows Forms dialog that collects three things: a source raster image path, georeferencing,
 * and an output .ras path. Georeferencing comes either from a file or from typed corner
 * coordinates and pixel sizes. Picking or validating the image path fills in a default output path
 * and looks for a matching georeference file next to the image, flipping the radio buttons to
 * suit. TextBox_TextChanged enables the convert button only when every field needed by the current
 * mode is non-empty, while btnGo_Click does the real parsing and existence checks. btnGo_Click
 * then hands the values to a Converter shown through a modal ProgressForm, and the main form
 * closes only when that dialog returns OK.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Globalization;
using DoubleTypes;

namespace RastConv
{
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.OpenFileDialog OpenInDlg;
		private System.Windows.Forms.OpenFileDialog OpenGeorefDlg;
		private System.Windows.Forms.SaveFileDialog SaveOutDlg;
		private System.Windows.Forms.TextBox txtIn;
		private System.Windows.Forms.Button btnIn;
		private System.Windows.Forms.GroupBox groupGeoref;
		private System.Windows.Forms.Button btnGeoref;
		private System.Windows.Forms.TextBox txtGeoref;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox txtLeft;
		private System.Windows.Forms.RadioButton opFile;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox txtScaleY;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox txtScaleX;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox txtTop;
		private System.Windows.Forms.RadioButton opEdit;
		private System.Windows.Forms.GroupBox groupIn;
		private System.Windows.Forms.Button btnGo;
		private System.Windows.Forms.Button btnOut;
		private System.Windows.Forms.TextBox txtOut;
		private System.Windows.Forms.GroupBox groupOut;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Wymagana zmienna projektanta.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Manual coordinates and pixel sizes are parsed with Polish number formatting, so a
		/// decimal comma is expected, e.g. "12,5".
		/// </summary>
		protected NumberFormatInfo nfi = new CultureInfo("pl-PL", false).NumberFormat;
	
		public MainForm()
		{
			//
			// Wymagane dla obsługi Projektanta formularzy systemu Windows
			//
			InitializeComponent();
		}

		/// <summary>
		/// Wyczyść wszystkie używane zasoby.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// Wymagana metoda obsługi projektanta — nie należy modyfikować 
		/// zawartość tej metody z edytorem kodu.
		/// </summary>
		private void InitializeComponent()
		{
			this.OpenInDlg = new System.Windows.Forms.OpenFileDialog();
			this.OpenGeorefDlg = new System.Windows.Forms.OpenFileDialog();
			this.SaveOutDlg = new System.Windows.Forms.SaveFileDialog();
			this.txtIn = new System.Windows.Forms.TextBox();
			this.btnIn = new System.Windows.Forms.Button();
			this.groupGeoref = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.opEdit = new System.Windows.Forms.RadioButton();
			this.label6 = new System.Windows.Forms.Label();
			this.txtScaleY = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.txtScaleX = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.txtTop = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.txtLeft = new System.Windows.Forms.TextBox();
			this.opFile = new System.Windows.Forms.RadioButton();
			this.btnGeoref = new System.Windows.Forms.Button();
			this.txtGeoref = new System.Windows.Forms.TextBox();
			this.groupIn = new System.Windows.Forms.GroupBox();
			this.btnGo = new System.Windows.Forms.Button();
			this.btnOut = new System.Windows.Forms.Button();
			this.txtOut = new System.Windows.Forms.TextBox();
			this.groupOut = new System.Windows.Forms.GroupBox();
			this.groupGeoref.SuspendLayout();
			this.groupIn.SuspendLayout();
			this.groupOut.SuspendLayout();
			this.SuspendLayout();
			// 
			// OpenInDlg
			// 
			this.OpenInDlg.DefaultExt = "*.jpg";
			this.OpenInDlg.Filter = "Mapa bitowa (*.bmp)|*.bmp|Obraz JPEG (*.jpg)|*.jpg|Obraz GIF (*.gif)|*gif|Obraz " +
				"TIFF (*.tif)|*.tif|Obraz PNG (*.png)|*.png";
			this.OpenInDlg.RestoreDirectory = true;
			this.OpenInDlg.SupportMultiDottedExtensions = true;
			this.OpenInDlg.Title = "Otwórz plik z obrazem rastra";
			// 
			// OpenGeorefDlg
			// 
			this.OpenGeorefDlg.Filter = "ArcView (*.tfw)|*.tfw|MapInfo (*. tab)|*.tab| Plik DAN (*dan)|*.dan|Plik RR (*.r" +
				"r)|*.rr";
			this.OpenGeorefDlg.RestoreDirectory = true;
			this.OpenGeorefDlg.SupportMultiDottedExtensions = true;
			this.OpenGeorefDlg.Title = "Otwórz plik z georeferencjami";
			// 
			// SaveOutDlg
			// 
			this.SaveOutDlg.DefaultExt = "*.ras";
			this.SaveOutDlg.Filter = "cGeoPPC raster|*.ras";
			this.SaveOutDlg.Title = "Zapisz raster";
			// 
			// txtIn
			// 
			this.txtIn.Location = new System.Drawing.Point(18, 20);
			this.txtIn.Name = "txtIn";
			this.txtIn.Size = new System.Drawing.Size(345, 20);
			this.txtIn.TabIndex = 0;
			this.txtIn.Validated += new System.EventHandler(this.txtIn_Validated);
			this.txtIn.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// btnIn
			// 
			this.btnIn.Location = new System.Drawing.Point(375, 20);
			this.btnIn.Name = "btnIn";
			this.btnIn.Size = new System.Drawing.Size(56, 20);
			this.btnIn.TabIndex = 3;
			this.btnIn.Text = "&zmień";
			this.btnIn.UseVisualStyleBackColor = true;
			this.btnIn.Click += new System.EventHandler(this.btnIn_Click);
			// 
			// groupGeoref
			// 
			this.groupGeoref.Controls.Add(this.label2);
			this.groupGeoref.Controls.Add(this.label1);
			this.groupGeoref.Controls.Add(this.opEdit);
			this.groupGeoref.Controls.Add(this.label6);
			this.groupGeoref.Controls.Add(this.txtScaleY);
			this.groupGeoref.Controls.Add(this.label5);
			this.groupGeoref.Controls.Add(this.txtScaleX);
			this.groupGeoref.Controls.Add(this.label4);
			this.groupGeoref.Controls.Add(this.txtTop);
			this.groupGeoref.Controls.Add(this.label3);
			this.groupGeoref.Controls.Add(this.txtLeft);
			this.groupGeoref.Controls.Add(this.opFile);
			this.groupGeoref.Controls.Add(this.btnGeoref);
			this.groupGeoref.Controls.Add(this.txtGeoref);
			this.groupGeoref.Location = new System.Drawing.Point(11, 75);
			this.groupGeoref.Name = "groupGeoref";
			this.groupGeoref.Size = new System.Drawing.Size(438, 255);
			this.groupGeoref.TabIndex = 7;
			this.groupGeoref.TabStop = false;
			this.groupGeoref.Text = "Parametry wpasowania";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(21, 181);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(174, 13);
			this.label2.TabIndex = 21;
			this.label2.Text = "Rozmiar rastra w metrach na piksel:";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(21, 108);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(308, 13);
			this.label1.TabIndex = 20;
			this.label1.Text = "Współrzędne lewego górnego rogu rastra (wsp. matematyczne):";
			// 
			// opEdit
			// 
			this.opEdit.AutoSize = true;
			this.opEdit.Checked = true;
			this.opEdit.Location = new System.Drawing.Point(19, 79);
			this.opEdit.Name = "opEdit";
			this.opEdit.Size = new System.Drawing.Size(64, 17);
			this.opEdit.TabIndex = 19;
			this.opEdit.TabStop = true;
			this.opEdit.Text = "Ręcznie";
			this.opEdit.UseVisualStyleBackColor = true;
			this.opEdit.CheckedChanged += new System.EventHandler(this.opEdit_CheckedChanged);
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(21, 226);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(128, 13);
			this.label6.TabIndex = 18;
			this.label6.Text = "Rozmiar piksela po osi Y :";
			// 
			// txtScaleY
			// 
			this.txtScaleY.Location = new System.Drawing.Point(182, 223);
			this.txtScaleY.Name = "txtScaleY";
			this.txtScaleY.Size = new System.Drawing.Size(188, 20);
			this.txtScaleY.TabIndex = 17;
			this.txtScaleY.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(21, 200);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(128, 13);
			this.label5.TabIndex = 16;
			this.label5.Text = "Rozmiar piksela po osi X :";
			this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// txtScaleX
			// 
			this.txtScaleX.Location = new System.Drawing.Point(182, 197);
			this.txtScaleX.Name = "txtScaleX";
			this.txtScaleX.Size = new System.Drawing.Size(188, 20);
			this.txtScaleX.TabIndex = 15;
			this.txtScaleX.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(21, 156);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(155, 13);
			this.label4.TabIndex = 14;
			this.label4.Text = "Współrzędna Y wpięcia rastra :";
			// 
			// txtTop
			// 
			this.txtTop.Location = new System.Drawing.Point(182, 153);
			this.txtTop.Name = "txtTop";
			this.txtTop.Size = new System.Drawing.Size(188, 20);
			this.txtTop.TabIndex = 13;
			this.txtTop.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(21, 130);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(155, 13);
			this.label3.TabIndex = 12;
			this.label3.Text = "Współrzędna X wpięcia rastra :";
			// 
			// txtLeft
			// 
			this.txtLeft.Location = new System.Drawing.Point(182, 127);
			this.txtLeft.Name = "txtLeft";
			this.txtLeft.Size = new System.Drawing.Size(188, 20);
			this.txtLeft.TabIndex = 11;
			this.txtLeft.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// opFile
			// 
			this.opFile.AutoSize = true;
			this.opFile.Location = new System.Drawing.Point(19, 28);
			this.opFile.Name = "opFile";
			this.opFile.Size = new System.Drawing.Size(192, 17);
			this.opFile.TabIndex = 10;
			this.opFile.Text = "Z pliku z danymi georeferencyjnymi:";
			this.opFile.UseVisualStyleBackColor = true;
			this.opFile.CheckedChanged += new System.EventHandler(this.opFile_CheckedChanged);
			// 
			// btnGeoref
			// 
			this.btnGeoref.Enabled = false;
			this.btnGeoref.Location = new System.Drawing.Point(376, 50);
			this.btnGeoref.Name = "btnGeoref";
			this.btnGeoref.Size = new System.Drawing.Size(56, 20);
			this.btnGeoref.TabIndex = 9;
			this.btnGeoref.Text = "z&mień";
			this.btnGeoref.UseVisualStyleBackColor = true;
			this.btnGeoref.Click += new System.EventHandler(this.btnGeoref_Click);
			// 
			// txtGeoref
			// 
			this.txtGeoref.Enabled = false;
			this.txtGeoref.Location = new System.Drawing.Point(19, 51);
			this.txtGeoref.Name = "txtGeoref";
			this.txtGeoref.Size = new System.Drawing.Size(345, 20);
			this.txtGeoref.TabIndex = 7;
			this.txtGeoref.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// groupIn
			// 
			this.groupIn.Controls.Add(this.txtIn);
			this.groupIn.Controls.Add(this.btnIn);
			this.groupIn.Location = new System.Drawing.Point(12, 12);
			this.groupIn.Name = "groupIn";
			this.groupIn.Size = new System.Drawing.Size(437, 57);
			this.groupIn.TabIndex = 8;
			this.groupIn.TabStop = false;
			this.groupIn.Text = "Obraz rastra źródłowego";
			// 
			// btnGo
			// 
			this.btnGo.Enabled = false;
			this.btnGo.Location = new System.Drawing.Point(156, 398);
			this.btnGo.Name = "btnGo";
			this.btnGo.Size = new System.Drawing.Size(150, 29);
			this.btnGo.TabIndex = 10;
			this.btnGo.Text = "Konwertuj";
			this.btnGo.UseVisualStyleBackColor = true;
			this.btnGo.Click += new System.EventHandler(this.btnGo_Click);
			// 
			// btnOut
			// 
			this.btnOut.Location = new System.Drawing.Point(376, 18);
			this.btnOut.Name = "btnOut";
			this.btnOut.Size = new System.Drawing.Size(56, 20);
			this.btnOut.TabIndex = 6;
			this.btnOut.Text = "zmi&eń";
			this.btnOut.UseVisualStyleBackColor = true;
			this.btnOut.Click += new System.EventHandler(this.btnOut_Click);
			// 
			// txtOut
			// 
			this.txtOut.Location = new System.Drawing.Point(19, 19);
			this.txtOut.Name = "txtOut";
			this.txtOut.Size = new System.Drawing.Size(345, 20);
			this.txtOut.TabIndex = 4;
			this.txtOut.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// groupOut
			// 
			this.groupOut.Controls.Add(this.txtOut);
			this.groupOut.Controls.Add(this.btnOut);
			this.groupOut.Location = new System.Drawing.Point(12, 336);
			this.groupOut.Name = "groupOut";
			this.groupOut.Size = new System.Drawing.Size(438, 54);
			this.groupOut.TabIndex = 9;
			this.groupOut.TabStop = false;
			this.groupOut.Text = "Zapisz raster wynikowy w pliku:";
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(460, 439);
			this.Controls.Add(this.btnGo);
			this.Controls.Add(this.groupOut);
			this.Controls.Add(this.groupIn);
			this.Controls.Add(this.groupGeoref);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "QUANEFEN RastConv 1.4";
			this.groupGeoref.ResumeLayout(false);
			this.groupGeoref.PerformLayout();
			this.groupIn.ResumeLayout(false);
			this.groupIn.PerformLayout();
			this.groupOut.ResumeLayout(false);
			this.groupOut.PerformLayout();
			this.ResumeLayout(false);

		}

		#region Events handlers
		private void btnIn_Click(object sender, System.EventArgs e)
		{
			if (OpenInDlg.ShowDialog() == DialogResult.OK) {
				txtIn.Text = OpenInDlg.FileName;
				GeneratePaths();
			}
		}

		private void btnGeoref_Click(object sender, System.EventArgs e)
		{
			if (OpenGeorefDlg.ShowDialog() == DialogResult.OK) {
				txtGeoref.Text = OpenGeorefDlg.FileName;
			}	
		}

		private void btnOut_Click(object sender, System.EventArgs e)
		{
			if (SaveOutDlg.ShowDialog() == DialogResult.OK) {
				txtOut.Text = SaveOutDlg.FileName;
			}		
		}

		private void txtIn_Validated(object sender, System.EventArgs e)
		{
			GeneratePaths();
		}

		/// <summary>
		/// fileName is a path without extension. The extensions are tried in a fixed order and the
		/// first existing file wins, so with both a.rr and a.tfw present, "C:\maps\a" yields ".rr".
		/// </summary>
		string GetExistGeoRefFileExtension(string fileName) {
			if (File.Exists(fileName + ".dan")) return ".dan";
			if (File.Exists(fileName + ".rr")) return ".rr";
			if (File.Exists(fileName + ".tab")) return ".tab";
			if (File.Exists(fileName + ".tfw")) return ".tfw";
			return null;
		}
		
		/// <summary>
		/// Any exception while building the directory-plus-base-name prefix returns silently and
		/// leaves all fields untouched. For example, a bare "x.jpg" has an empty directory name, so
		/// the index on the next line throws.
		/// </summary>
		void GeneratePaths() {
			string strdp = null;
			try {
				strdp = Path.GetDirectoryName(txtIn.Text);
				// Adds a separator only if one is missing, so a drive-root directory such as "C:\"
				// is not doubled.
				if (strdp[strdp.Length - 1] != '\\') strdp += @"\";
				strdp += Path.GetFileNameWithoutExtension(txtIn.Text);
			} catch {
				return;
			}
			txtOut.Text = strdp + ".ras";
			string extfileref = GetExistGeoRefFileExtension(strdp);
			if (extfileref == null) {
				opEdit.Checked = true;
				txtGeoref.Text = "";
				return;
			}
			// Checking opFile unchecks opEdit in the same group, so both CheckedChanged handlers
			// run and the enabled fields switch to file mode.
			opFile.Checked = true;
			txtGeoref.Text = strdp + extfileref;
		}
		
		private void btnGo_Click(object sender, System.EventArgs e)
		{
			PointD rasterTopLeft = new PointD();
			PointD rasterScale = new PointD();
			if (!File.Exists(txtIn.Text)) {
				MessageBox.Show("Nieprawidłowa ścieżka do pliku obrazu rastra.", "RastConv", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1 );
				return;
			}
			if (opFile.Checked) {
				if (!File.Exists(txtGeoref.Text)) {
					MessageBox.Show("Plik z danymi wpasowania w podanej lokalizacji nie istnieje.", "RastConv", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1 );
					return;
				}
			} else {
				try {
					// Every parse failure, such as empty text or a dot instead of a comma, ends in
					// the single message below.
					rasterTopLeft = new PointD(Double.Parse(txtTop.Text, nfi), Double.Parse(txtLeft.Text, nfi));
					rasterScale = new PointD(Double.Parse(txtScaleX.Text,nfi),Double.Parse(txtScaleY.Text,nfi));
				} catch {
					MessageBox.Show("Nieprawidłowa wartość w jednym lub kilku parametrach wpasowania.", "RastConv", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1 );
					return;
				}
				// Zero or negative pixel sizes are rejected here. This check runs only in manual
				// mode.
				if (rasterScale.X <= 0 || rasterScale.Y <= 0) {
					MessageBox.Show("Wartości skali w danych wpasowania muszą być większe od zera.", "RastConv", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1 );
					return;
				}
			}
			string ext = null;
			try {
				ext = Path.GetExtension(txtOut.Text);
			} catch {
				MessageBox.Show("Nieprawidłowa nazwa i/lub ścieżka do pliku wyjściowego.", "RastConv", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1 );
				return;
			}
			// Any other extension gets ".ras" appended instead of replaced, so "out.bmp" becomes
			// "out.bmp.ras". A path with no extension gives an empty string and is treated the
			// same way.
			ext = ext.ToLower();
			if (String.Compare(ext,".ras") != 0) txtOut.Text += ".ras";
			Converter conv = new Converter(this);
			conv.ImageFileName = txtIn.Text;
			conv.RastOutFileName = txtOut.Text;
			if (opFile.Checked) {
				conv.GeorefFileName = txtGeoref.Text;
			} else {
				conv.RasterPosition = rasterTopLeft;
				conv.RasterScale = rasterScale;
				conv.GeorefFileName = null;
			}
			// If the dialog returns anything other than OK, this form stays open with its fields
			// intact, so the user can adjust them and retry.
			using (ProgressForm prog = new ProgressForm(conv)) {
				if (prog.ShowDialog() == DialogResult.OK) {
					Close();
				}
			}
		}

		private void opFile_CheckedChanged(object sender, System.EventArgs e)
		{
			txtGeoref.Enabled = btnGeoref.Enabled = opFile.Checked;
			// The required fields change with the mode, so the convert button is re-evaluated. The
			// handler ignores its arguments, which is why nulls are passed.
			TextBox_TextChanged(null, null);
		}

		private void opEdit_CheckedChanged(object sender, System.EventArgs e)
		{
			txtTop.Enabled = txtLeft.Enabled = txtScaleX.Enabled = txtScaleY.Enabled = opEdit.Checked;
		}
		/// <summary>
		/// Only emptiness is tested here. Parsing, scale signs and file existence are left to
		/// btnGo_Click.
		/// </summary>
		private void TextBox_TextChanged(object sender, EventArgs e)
		{
			bool goen = true;
			if (txtIn.Text.Length == 0) goen = false;
			if (txtOut.Text.Length == 0) goen = false;
			if (opFile.Checked) {
				if (txtGeoref.Text.Length == 0) goen = false;
			} else {
				if (txtLeft.Text.Length == 0 ||
				    txtTop.Text.Length == 0 ||
				    txtScaleX.Text.Length == 0 ||
				    txtScaleY.Text.Length == 0) goen = false;
			}
			btnGo.Enabled = goen;
		}
		#endregion

	}
}
