using System;
using System.IO;
using Utils;

//Writing .RAS file

namespace MapEngine.Raster.IO
{
	public class RasterWriter
	{
		public RasterWriter(RasterInfo rastInfo, System.IO.Stream stream)
		{
			if (rastInfo == null || stream == null) 
			{
				throw new ArgumentNullException();
			}
			this.rastInfo = rastInfo;
			str = stream;
			WriteHeader();
		}

		//Write header to file
		protected void WriteHeader()
		{
			// The header is rewritten in place at offset 0, so its size must stay the same between
			// the first write and HeaderUpdate. Otherwise it would overwrite segment data.
			str.Position = 0;
			BinaryWriter writer = new BinaryWriter(str);
			writer.Write( MAGIC_KEY );
			rastInfo.WriteToStream(str);
		}

		//Save data for segment
		public void AppendSegmentData(byte row, byte column, byte level, byte[] segmentData)
		{
			// Offsets are stored as uint, so segment positions beyond 4 GB would wrap.
			rastInfo.Levels[level].SetSegmentDataPosition( row, column, (uint)str.Position);
			rastInfo.Levels[level].SetSegmentDataSize( row, column, (uint)segmentData.Length);
			str.Write(segmentData, 0, segmentData.Length);
		}

		//Update the header in file
		public void HeaderUpdate()
		{
			WriteHeader();
			//Move to end of file
			str.Seek(0, SeekOrigin.End);
			str.Flush();
		}

		//Close file
		public void Close()
		{
			str.Close();
		}

		protected RasterInfo		rastInfo;
		protected System.IO.Stream	str;

		protected char[]	MAGIC_KEY = { 'R', 'A', 'S', '1', '1'};
	}
}
