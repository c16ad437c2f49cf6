/*
 * Picks the interface from the command line: with no arguments it runs MainForm and returns 0;
 * with arguments it parses the /s, /d and /g switches, checks that the image and georeference
 * files exist, and forces a .ras output extension. It then hands the paths to a Converter wired to
 * a modal ProgressForm, whose dialog result becomes the process exit code: 0 for OK, otherwise -1.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace RastConv
{
	/// <summary>
	/// Main module.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		static int Main( string[] args )
		{
			// Both calls must come before any form is created, including the forms the console
			// path shows.
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);

			if (args != null && args.Length > 0) //Console Wersion
			{
				return ConsoleMain(args);
			}
			else
			{
				Application.Run(new MainForm());
				return 0;
			}
			
		}
		
		//Console Information
		static string helpInfo = @"
Parametry użycia:
/? pomoc
/s ścieżka_do_pliku_obrazu_żródłowego
/d ścieżka_do_pliku_rastra
/g ścieżka_do_pliku_georeferncji
";
		
		//Console routine
		private static int ConsoleMain(string[] args)
		{
			AppArgs appArgs = new AppArgs(args);
			if (appArgs.Help == true)
			{
				MessageBox.Show("RastConv v1.4 QUANEFEN\r\n"  + helpInfo, "RastConv", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
				return 0;
			}

			if (appArgs.ImageFileName == null || appArgs.RasterFileName == null || appArgs.GeoRefFileName == null)
			{
				MessageBox.Show("Podano za mało lub nieprawidłowe parametry.\r\n" + helpInfo, "RastConv", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				return -1;
			}

			if (!File.Exists(appArgs.ImageFileName))
			{
				MessageBox.Show("Nieprawidłowa ścieżka do pliku obrazu rastra.", "RastConv", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				return -1;
			}

			if (!File.Exists(appArgs.GeoRefFileName))
			{
				MessageBox.Show("Plik z danymi wpasowania w podanej lokalizacji nie istnieje.", "RastConv", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				return -1;
			}

			string ext = null;
			try
			{
				ext = Path.GetExtension(appArgs.RasterFileName);
			}
			catch
			{
				MessageBox.Show("Nieprawidłowa nazwa i/lub ścieżka do pliku wyjściowego." , "RastConv", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
				return -1;
			}
			// The comparison is case-insensitive, so "MAP.RAS" is kept as is, while "out.bmp"
			// becomes "out.bmp.ras".
			ext = ext.ToLower();
			if (String.Compare(ext, ".ras") != 0)
			{
				appArgs.RasterFileName += ".ras";
			}

			ProgressForm form = new ProgressForm(null);
			Converter conv = new Converter(form);
			conv.ImageFileName = appArgs.ImageFileName;
			conv.RastOutFileName = appArgs.RasterFileName;
			conv.GeorefFileName = appArgs.GeoRefFileName;
			// The form and the converter refer to each other, so both links are set before
			// ShowDialog.
			form.Converter = conv;
			form.SuccessDialogOff = true;
			form.StartPosition = FormStartPosition.CenterScreen;

			if (form.ShowDialog() == DialogResult.OK)
			{
				return 0;
			}
			else
			{
				return -1;
			}
		}

		private class AppArgs
		{
			public string ImageFileName;
			public string RasterFileName;
			public string GeoRefFileName;
			public bool Help;
			public AppArgs(string[] args)
			{
				if (args == null) return;
				// cnt is the index just past the current argument, and each switch takes it as its
				// value. For ["/s","a.bmp","/d","o"], "/s" reads args[1] and "/d" reads args[3].
				// Values are also tested as switches, and the last argument can only set Help.
				int cnt = 1;
				foreach (string arg in args)
				{
					if (arg.Equals("/?"))
					{
						this.Help = true;
						break;
					}
					else if (cnt >= args.Length) break;

					if (arg.Equals("/s"))
					{
						this.ImageFileName = args[cnt];
					}
					else if (arg.Equals("/d"))
					{
						this.RasterFileName = args[cnt];
					}
					else if (arg.Equals("/g"))
					{
						this.GeoRefFileName = args[cnt];
					}
					cnt++;
				}
			}
		}
	}
}
