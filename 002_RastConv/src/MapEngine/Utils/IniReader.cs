using System;
using System.Collections.Generic;
using System.IO;

namespace Utils
{
	//Reading key=value pairs from INI file
	public class IniReader
	{
		//Read all lines of the stream
		public IniReader(Stream stream)
		{
			StreamReader reader = new StreamReader(stream);
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				lines.Add(line.Trim());
			}
		}

		//Get value of the key in the section, in any section when section is null. Null when there is no such key
		public string ReadKeyValue(string section, string key)
		{
			bool inSection = section == null;
			foreach (string line in lines)
			{
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					inSection = section == null || String.Compare(line.Substring(1, line.Length - 2).Trim(), section, true) == 0;
					continue;
				}
				int eq = line.IndexOf('=');
				if (inSection && eq > 0 && String.Compare(line.Substring(0, eq).Trim(), key, true) == 0)
				{
					return line.Substring(eq + 1).Trim();
				}
			}
			return null;
		}

		protected List<string> lines = new List<string>();
	}
}
