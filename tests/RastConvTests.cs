/*
 * Tests RastConv in a temporary directory per test, using a generated four-colour image. The image
 * is converted both by the command-line program under mono and by a Converter driven through
 * ProgressForm, and the .RAS header and one PNG segment are read back. GeoRefReader is checked
 * against four georeference formats and two invalid inputs.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using DoubleTypes;
using RastConv;
using Xunit;

namespace Tests
{
	public class RastConvTests : IDisposable
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own directory, which
		/// Dispose removes with its files.
		/// </summary>
		private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

		public RastConvTests()
		{
			Directory.CreateDirectory(dir);
		}

		public void Dispose()
		{
			Directory.Delete(dir, true);
		}

		//600x300 image: red, green on top, blue, black at the bottom, split at x=300 and y=150
		private string WriteImage()
		{
			string path = Path.Combine(dir, "mapa.png");
			using (Bitmap image = new Bitmap(600, 300))
			using (Graphics g = Graphics.FromImage(image))
			{
				g.Clear(Color.Black);
				g.FillRectangle(Brushes.Red, 0, 0, 300, 150);
				g.FillRectangle(Brushes.Lime, 300, 0, 300, 150);
				g.FillRectangle(Brushes.Blue, 0, 150, 300, 150);
				image.Save(path, ImageFormat.Png);
			}
			return path;
		}

		//Reader after the magic key of the .ras file
		private static BinaryReader OpenRas(string path)
		{
			BinaryReader reader = new BinaryReader(File.OpenRead(path));
			// This leaves the reader just after the magic key, at the width field.
			Assert.Equal("RAS11", new string(reader.ReadChars(5)));
			return reader;
		}

		[Fact]
		public void CommandLineConvertsWithGeoreference()
		{
			string image = WriteImage();
			string tfw = Path.Combine(dir, "mapa.tfw");
			// The world file lines are pixel width 0.5, two rotation terms, pixel height -0.5,
			// then X and Y of the upper left pixel.
			File.WriteAllText(tfw, "0.5\n0\n0\n-0.5\n178000.25\n253000.75\n");
			string ras = Path.Combine(dir, "wynik.ras");
			// RastConv.exe is taken from the test's output directory, and /s, /d and /g carry the
			// image, the output path and the TFW.
			ProcessStartInfo start = new ProcessStartInfo("mono", string.Format("\"{0}\" /s \"{1}\" /d \"{2}\" /g \"{3}\"",
				Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RastConv.exe"), image, ras, tfw));
			start.UseShellExecute = false;
			using (Process process = Process.Start(start))
			{
				// A hung converter fails the test after 60 seconds instead of blocking it.
				Assert.True(process.WaitForExit(60000));
				Assert.Equal(0, process.ExitCode);
			}
			using (BinaryReader reader = OpenRas(ras))
			{
				// The header's first coordinate is the TFW's sixth line minus 300 x 0.5, so
				// 253000.75 - 150 = 252850.75. The second coordinate is the TFW's fifth line, so
				// the axes are swapped.
				Assert.Equal(new[] { 600, 300 }, new[] { reader.ReadInt32(), reader.ReadInt32() });
				// The TFW's upper left point becomes the left bottom one, 300 pixels of 0.5 m lower.
				Assert.Equal(new[] { 252850.75, 178000.25, 0.5, 0.5 },
					new[] { reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble() });
			}
		}

		[Fact]
		public void ConversionWritesLevelsAndSegments()
		{
			Converter conv = new Converter(null);
			conv.ImageFileName = WriteImage();
			// The window builds the output path with a backslash.
			conv.RastOutFileName = dir + "\\mapa.ras";
			conv.RasterPosition = new PointD(5000, 6000);
			conv.RasterScale = new PointD(0.25, 0.5);
			conv.GeorefFileName = null;
			ProgressForm prog = new ProgressForm(conv);
			// Without this flag, a modal message would wait for a click after the conversion.
			prog.SuccessDialogOff = true;
			Assert.Equal(DialogResult.OK, prog.ShowDialog());

			byte[] segment = null;
			using (BinaryReader reader = OpenRas(conv.RastOutFileName))
			{
				// Skips width and height, which are two Int32 values.
				reader.ReadBytes(8);
				Assert.Equal(new[] { 5000, 6000, 0.25, 0.5 },
					new[] { reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble(), reader.ReadDouble() });
				Assert.Equal(256, reader.ReadInt32());
				// 600x300 halves to 300x150 and then 150x75, where both sides fit in 256, giving
				// three levels.
				Assert.Equal(3, reader.ReadInt32());
				int[][] levels = { new[] { 600, 300, 2, 3 }, new[] { 300, 150, 1, 2 }, new[] { 150, 75, 1, 1 } };
				long position = 0;
				foreach (int[] level in levels)
				{
					Assert.Equal(level, new[] { reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32() });
					// Each segment entry is a UInt32 position and a UInt32 size in row-major
					// order, so i == 1 is row 0, column 1.
					for (int i = 0; i < level[2] * level[3]; i++)
					{
						uint segmentPosition = reader.ReadUInt32();
						uint segmentSize = reader.ReadUInt32();
						// Level 0, row 0, column 1: x from 256 to 511, y from 0 to 255.
						if (level == levels[0] && i == 1)
						{
							position = segmentPosition;
							segment = new byte[segmentSize];
						}
					}
				}
				reader.BaseStream.Position = position;
				reader.Read(segment, 0, segment.Length);
			}
			using (Bitmap tile = new Bitmap(new MemoryStream(segment)))
			{
				// Column 1 is full width; only column 2 would be 88 pixels wide.
				Assert.Equal(new Size(256, 256), tile.Size);
				// Tile x 20 and 60 are image x 276 and 316, on either side of the split at 300.
				// Tile y 200 lies below 150, in the black quarter.
				Assert.Equal(Color.Red.ToArgb(), tile.GetPixel(20, 100).ToArgb());
				Assert.Equal(Color.Lime.ToArgb(), tile.GetPixel(60, 100).ToArgb());
				Assert.Equal(Color.Black.ToArgb(), tile.GetPixel(60, 200).ToArgb());
			}
		}

		/// <summary>
		/// Every case uses a 150x100 image. For .dan and .rr, 600 over 150 gives 4 and 300 over 100
		/// gives 3. For .tab, the size 300x200 gives 2 and 1.5. For .tfw, 253000.75 - 100 x 0.5 =
		/// 252950.75.
		/// </summary>
		[Theory]
		[InlineData("mapa.dan", "[WSPOLRZEDNE]\nRZECZY1=1000\nRZECZX2=2000\nRZECZY2=1600\nRZECZX1=2300\n", 2000, 1000, 4, 3)]
		// Only the keys of the named section count.
		[InlineData("mapa.rr", "[Inne]\nYmin=1\n[Coordinate]\nYmin=1000\nXmax=2300\nYmax=1600\nXmin=2000\n", 2300, 1000, 4, 3)]
		// The fourth control point gives the image size, which replaces the one given.
		[InlineData("mapa.tab", "!table\n!version 300\n\nDefinition Table\n  File \"mapa.png\"\n  Type \"RASTER\"\n"
			+ "  (1000, 2300) (0, 0) Label \"Pt 1\",\n  (1600, 2300) (300, 0) Label \"Pt 2\",\n"
			+ "  (1000, 2000) (0, 200) Label \"Pt 3\",\n  (1600, 2000) (300, 200) Label \"Pt 4\"\n  Units \"m\"\n", 2000, 1000, 2, 1.5)]
		// The upper left point and a negative scale Y give the left bottom point and a positive scale.
		[InlineData("mapa.tfw", "0.5\n0\n0\n-0.5\n178000.25\n253000.75\n", 252950.75, 178000.25, 0.5, 0.5)]
		public void GeoRefReaderReadsPositionAndScale(string name, string content, double x, double y, double scaleX, double scaleY)
		{
			string path = Path.Combine(dir, name);
			File.WriteAllText(path, content);
			GeoRefReader reader = new GeoRefReader(path, 150, 100);
			Assert.Equal(new[] { x, y, scaleX, scaleY },
				new[] { reader.GetPosition().X, reader.GetPosition().Y, reader.GetScale().X, reader.GetScale().Y });
		}

		[Fact]
		public void GeoRefReaderRejectsUnknownFormatAndMissingKey()
		{
			string txt = Path.Combine(dir, "mapa.txt");
			File.WriteAllText(txt, "0.5\n");
			Assert.Throws<FormatException>(() => new GeoRefReader(txt, 10, 10));
			string dan = Path.Combine(dir, "mapa.dan");
			File.WriteAllText(dan, "[WSPOLRZEDNE]\nRZECZY1=1000\nRZECZX2=2000\nRZECZY2=1600\n");
			// Assert.Throws demands exactly Exception, not a subtype, for the .dan file that lacks
			// RZECZX1.
			Assert.Throws<Exception>(() => new GeoRefReader(dan, 10, 10));
		}
	}
}
