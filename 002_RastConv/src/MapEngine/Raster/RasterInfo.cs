using System;
using System.Collections.Generic;
using System.IO;
using DoubleTypes;

//Header of .RAS file

namespace MapEngine.Raster
{
	//One level of the raster, cut into segments
	public class RasterLevel
	{
		public RasterLevel(int width, int height)
		{
			Width = width;
			Height = height;
			Rows = (height + RasterInfo.SEGMENT_SIZE - 1) / RasterInfo.SEGMENT_SIZE;
			Columns = (width + RasterInfo.SEGMENT_SIZE - 1) / RasterInfo.SEGMENT_SIZE;
			positions = new uint[Rows, Columns];
			sizes = new uint[Rows, Columns];
		}

		//Position of segment data in file
		public void SetSegmentDataPosition(int row, int column, uint position)
		{
			positions[row, column] = position;
		}

		//Size of segment data in file
		public void SetSegmentDataSize(int row, int column, uint size)
		{
			sizes[row, column] = size;
		}

		//Write level to header
		public void WriteToStream(BinaryWriter writer)
		{
			writer.Write(Width);
			writer.Write(Height);
			writer.Write(Rows);
			writer.Write(Columns);
			for (int row = 0; row < Rows; row++)
			{
				for (int column = 0; column < Columns; column++)
				{
					writer.Write(positions[row, column]);
					writer.Write(sizes[row, column]);
				}
			}
		}

		public readonly int		Width, Height;
		public readonly int		Rows, Columns;
		protected uint[,]		positions, sizes;
	}

	public class RasterInfo
	{
		//Level 0 is the whole image, each next level is half of the previous one, down to one segment
		public RasterInfo(int width, int height, PointD position, PointD scale)
		{
			Width = width;
			Height = height;
			Position = position;
			Scale = scale;
			List<RasterLevel> levels = new List<RasterLevel>();
			levels.Add(new RasterLevel(width, height));
			while (width > SEGMENT_SIZE || height > SEGMENT_SIZE)
			{
				width = (width + 1) / 2;
				height = (height + 1) / 2;
				levels.Add(new RasterLevel(width, height));
			}
			Levels = levels.ToArray();
		}

		//Write header, its length depends only on the levels
		public void WriteToStream(Stream stream)
		{
			BinaryWriter writer = new BinaryWriter(stream);
			writer.Write(Width);
			writer.Write(Height);
			writer.Write(Position.X);
			writer.Write(Position.Y);
			writer.Write(Scale.X);
			writer.Write(Scale.Y);
			writer.Write(SEGMENT_SIZE);
			writer.Write(Levels.Length);
			foreach (RasterLevel level in Levels)
			{
				level.WriteToStream(writer);
			}
			writer.Flush();
		}

		public const int			SEGMENT_SIZE = 256;

		public readonly int			Width, Height;
		public readonly PointD		Position;		//Position of the raster
		public readonly PointD		Scale;			//Size of pixel in meters
		public readonly RasterLevel[]	Levels;
	}
}
