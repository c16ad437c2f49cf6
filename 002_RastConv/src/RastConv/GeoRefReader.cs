using System;
using System.Globalization;
using System.IO;
using DoubleTypes;
using Utils;

namespace RastConv
{
	//Data example file TAB:
//		!table
//			!version 300
//			!charset WindowsLatin1
//
//			Definition Table
//			Type "RASTER"
//			(600, 178400) (750, 178240) Label "Pt1",
//			(825, 253400) (975, 253240) Label "Pt1",
//			CoordSys Earth Projection 10, 104, "m", 19, 0, 0.998, 500000, -5300000

//			Units "m"
//			RasterStyle 7 1
//		!end

/*Data example file TFW

	0.175000 					ScaleX (pixel size in the x-direction in map units/pixel)
	0.000000 					Uselwie używane (rotation term)
	0.000000 					Uselwie używane (rotation term)
	-0.175000 					ScaleY (pixel size in the y-direction in map units)
	178476.875000 				X of upper left pixel
	253477.125000 				Y of upper left pixel
		
*/

//Data example file DAN
//	[WSPOLRZEDNE]
//	RZECZY1=178363.250498
//	RZECZX2=178362.752274
//	RZECZY2=253566.999498
//	RZECZX1=253683.750666

	internal class GeoRefReader
	{	
		protected enum FileType
		{
			Unknown,
			DAN,
			RR,
			TAB,
			TFW
		};

		protected enum InternalDataType
		{
			PointScale,
			PointPoint
		}
		//Constructoe. Read specified file and init protected data
		public GeoRefReader(string fileName, int imageWidth, int imageHeight)
		{
			//Chceck external data
			if (fileName == null) 
			{
				throw new ArgumentNullException();
			}
			if (!(imageWidth > 0 && imageHeight > 0)) 
			{
                throw new ArgumentException();
			}
			this.imageWidth		= imageWidth;
			this.imageHeight	= imageHeight;

			//Get file type by extension
			FileType fType		= GetFileType(fileName);

            // The stream is closed in finally, even when a reader throws.
            FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
			try
			{
				//Read files
				if (fType == FileType.DAN)
				{
					Read_DAN(fileStream);
				}
				else if (fType == FileType.RR)
				{
					Read_RR(fileStream);
				}
				else if (fType == FileType.TAB)
				{
					Read_TAB(fileStream);
				}
				else if (fType == FileType.TFW)
				{
					Read_TFW(fileStream);
				}
				else
				{	//Only known types of files
					// An unknown extension is rejected after the file is opened, so a missing file
					// reports as a file error first.
					throw new FormatException("Unsupported file format");	
				}
			}
			finally
			{
				fileStream.Close();
			}
		}

		//Get position of left bottom point
		public PointD GetPosition()
		{
			return p1;
		}

		//Get pixel scale in meter
		public PointD GetScale()
		{
			return scale;
		}

		//Get file type by extension
		protected FileType GetFileType(string fileName)
		{
			string ext = Path.GetExtension(fileName);
			ext = ext.ToUpper();
			switch (ext)
			{
				case ".DAN": 
					return FileType.DAN;
				case ".RR": 
					return FileType.RR;
				case ".TAB": 
					return FileType.TAB;
				case ".TFW": 
					return FileType.TFW;
			}
			return FileType.Unknown;
		}

		//Calculate scale
		protected void CalculateScale()
		{
			// Axes are crossed on purpose: the X difference is divided by height and the Y
			// difference by width. With the DAN example, (253683.75 - 178362.75) / imageHeight
			// gives the vertical pixel size.
			scale.Y = (p2.X - p1.X) / imageHeight;
			scale.X = (p2.Y - p1.Y) / imageWidth;
			// The corner order differs between formats, so only the magnitude is kept as meters
			// per pixel.
			scale.Y = Math.Abs(scale.Y);
			scale.X = Math.Abs(scale.X);
		}

		//Read file DAN
		private void Read_DAN(Stream stream)
		{
			try
			{
				IniReader reader = new IniReader(stream);
				// Keys are read with a null section; RZECZY* go into Y and RZECZX* into X, crossed
				// as in CalculateScale.
				string value = reader.ReadKeyValue(null, "RZECZY1");
				p1.Y = double.Parse(value, nfi);
				value = reader.ReadKeyValue(null, "RZECZX2");
				p1.X = double.Parse(value, nfi);
				value = reader.ReadKeyValue(null, "RZECZY2");
				p2.Y = double.Parse(value, nfi);
				value = reader.ReadKeyValue(null, "RZECZX1");
				p2.X = double.Parse(value, nfi);
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Błąd w trakcie czytania z pliku DAN. {0}", ex.Message));
			}
			CalculateScale();
		}

		//Read file RR
		private void Read_RR(Stream stream)
		{
			try
			{
				IniReader reader = new IniReader(stream);
				string value = reader.ReadKeyValue("Coordinate", "Ymin");
				p1.Y = double.Parse(value, nfi);
				value = reader.ReadKeyValue("Coordinate", "Xmax");
				p1.X = double.Parse(value, nfi);
				value = reader.ReadKeyValue("Coordinate", "Ymax");
				p2.Y = double.Parse(value, nfi);
				value = reader.ReadKeyValue("Coordinate", "Xmin");
				p2.X = double.Parse(value, nfi);
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Błąd w trakcie czytania z pliku RR. {0}", ex.Message));
			}
			CalculateScale();
		}

		//Read file TAB
		private void Read_TAB(Stream stream)
		{
			string line;
			StreamReader reader = new StreamReader(stream);
			try
			{
				//Find raster definition
				while (true)
				{
					line = reader.ReadLine();
					// Greater than zero, so the marker must be indented. A match at column 0 is
					// skipped, and at end of stream ReadLine returns null and this throws, which
					// becomes a FormatException.
					if (line.IndexOf("Type \"RASTER\"") > 0)
					{
						break;
					}
				}
			}
			catch
			{
				throw new FormatException("Nieprawidłowy format pliku");
			}

			try
			{
				line = reader.ReadLine();
				// Splitting "(600, 178400) (750, 178240) Label" gives "", "600", " 178400", " ",
				// "750", ... so index 1 holds the first value and index 2 the second.
				string[] parts = line.Split(new char[] { '(', ')', ',' });
				p1.Y = double.Parse(parts[1], nfi);
				p2.X = double.Parse(parts[2], nfi);
				// The second control point line is skipped; the values are taken from the line
				// three lines below the first one.
				line = reader.ReadLine();
				line = reader.ReadLine();
				line = reader.ReadLine();
				parts = line.Split(new char[] { '(', ')', ',' });
				p1.X = double.Parse(parts[2], nfi);
				p2.Y = double.Parse(parts[1], nfi);
				// Pixel coordinates from the TAB line replace the constructor's width and height.
				// The scale is then computed from these values, not from the image.
				imageWidth = int.Parse(parts[4]);
				imageHeight = int.Parse(parts[5]);
			}
			catch
			{
				throw new FormatException("Nieprawidłowy format pliku");
			}
			CalculateScale();
		}

		//Read file TFW
		private void Read_TFW(Stream stream)
		{
			StreamReader reader = new StreamReader(stream);
			try
			{
				string line = reader.ReadLine();
				// Lines 2 and 3 hold rotation terms and are skipped.
				scale.X = double.Parse(line, nfi);
				reader.ReadLine();
				reader.ReadLine();
				line = reader.ReadLine();
				scale.Y = double.Parse(line, nfi);
				line = reader.ReadLine();
				// TFW order is X then Y of the upper left pixel, but they are stored crossed: the
				// fifth line goes into p1.Y and the sixth into p1.X.
				p1.Y = double.Parse(line, nfi);
				line = reader.ReadLine();
				p1.X = double.Parse(line, nfi);
			}
			catch (Exception ex)
			{
				throw new Exception(string.Format("Błąd w trakcie czytania z pliku TFW. {0}", ex.Message));
			}
			//Upper left point and negative scale Y are turned into the left bottom point and meters per pixel
			p1.X += scale.Y * imageHeight;
			scale.Y = Math.Abs(scale.Y);
		}

		protected int imageWidth, imageHeight;

		protected PointD			p1, p2;		//Two points of file DAN
		protected PointD			scale;		//Scale of image in meters per pixel
		/// <summary>
		/// Invariant culture-like format, so a '.' decimal point parses regardless of the user's
		/// locale.
		/// </summary>
		protected NumberFormatInfo	nfi		= new CultureInfo("en-US", false).NumberFormat;
		private InternalDataType	dataType;			//Type of data in the file
	}
}
