/*
 * Converts one image into a .RAS file. The image is decoded once, and the georeference file, when
 * set, replaces RasterPosition and RasterScale before RasterInfo derives the levels from the size.
 * Each level is drawn from the full image and cut into segments that go to RasterWriter as PNG
 * data, one progress step each. The error variable tracks the stage reached, so the single catch
 * reports the step that failed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using DoubleTypes;
using MapEngine.Raster;
using MapEngine.Raster.IO;

namespace RastConv
{
	//Converting image to .RAS file
	internal class Converter
	{
		//owner - window of the error messages
		public Converter(IWin32Window owner)
		{
			this.owner = owner;
		}

		//Convert image, the progress bar follows the written segments. False on error
		public bool Convert(ProgressBar progress)
		{
			string error = "Nie można odczytać pliku obrazu rastra.";
			try
			{
				// The stream stays open as long as the image, and takes paths with backslashes.
				using (FileStream imageStream = new FileStream(ImageFileName, FileMode.Open, FileAccess.Read))
				using (Bitmap image = new Bitmap(imageStream))
				{
					int width = image.Width, height = image.Height;
					if (GeorefFileName != null)
					{
						error = "Nieprawidłowy plik z danymi wpasowania.";
						GeoRefReader reader = new GeoRefReader(GeorefFileName, width, height);
						RasterPosition = reader.GetPosition();
						RasterScale = reader.GetScale();
					}
					RasterInfo info = new RasterInfo(width, height, RasterPosition, RasterScale);
					// The maximum is the total segment count across all levels. For example,
					// 600x300 gives 2x3 + 1x2 + 1x1 = 9, matching one PerformStep per segment in
					// WriteLevel.
					progress.Maximum = 0;
					foreach (RasterLevel level in info.Levels)
					{
						progress.Maximum += level.Rows * level.Columns;
					}

					error = "Nie można zapisać pliku rastra.";
					RasterWriter writer = new RasterWriter(info, new FileStream(RastOutFileName, FileMode.Create, FileAccess.ReadWrite));
					try
					{
						for (int l = 0; l < info.Levels.Length; l++)
						{
							WriteLevel(writer, image, info.Levels[l], (byte)l, progress);
						}
						// This runs only after every level has been appended.
						writer.HeaderUpdate();
					}
					finally
					{
						// The writer is closed on failure too, and the exception still reaches the
						// outer catch.
						writer.Close();
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(owner, error + "\r\n" + ex.Message, "RastConv", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
				return false;
			}
		}

		//Scale image to the level and write its segments as PNG
		protected void WriteLevel(RasterWriter writer, Image image, RasterLevel level, byte l, ProgressBar progress)
		{
			const int size = RasterInfo.SEGMENT_SIZE;
			using (Bitmap levelImage = new Bitmap(level.Width, level.Height))
			{
				using (Graphics g = Graphics.FromImage(levelImage))
				{
					g.InterpolationMode = InterpolationMode.HighQualityBicubic;
					// Each level is scaled from the original image, not from the previous level.
					g.DrawImage(image, 0, 0, level.Width, level.Height);
				}
				for (int row = 0; row < level.Rows; row++)
				{
					for (int column = 0; column < level.Columns; column++)
					{
						// Edge segments are cut short. For the 600x300 level 0, column 2 starts at
						// x 512 and is 88 wide, and row 1 starts at y 256 and is 44 high.
						Rectangle rect = new Rectangle(column * size, row * size,
							Math.Min(size, level.Width - column * size), Math.Min(size, level.Height - row * size));
						using (Bitmap segment = levelImage.Clone(rect, levelImage.PixelFormat))
						using (MemoryStream data = new MemoryStream())
						{
							segment.Save(data, ImageFormat.Png);
							writer.AppendSegmentData((byte)row, (byte)column, l, data.ToArray());
						}
						progress.PerformStep();
						// Convert runs inside the form's Shown handler on the UI thread, so the
						// bar has to be repainted by hand.
						progress.Refresh();
					}
				}
			}
		}

		public string	ImageFileName;
		public string	RastOutFileName;
		public string	GeorefFileName;		//Null when position and scale are given
		/// <summary>
		/// Used as given only when GeorefFileName is null.
		/// </summary>
		public PointD	RasterPosition;
		public PointD	RasterScale;

		protected IWin32Window	owner;
	}
}
