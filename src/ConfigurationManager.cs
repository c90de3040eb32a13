/*
 * Loads a named settings file from the user's assembly-scoped isolated store into an in-memory
 * table when the object is made. Reads and writes touch only that table, and the file is rewritten
 * only when Persist runs, so writes not followed by Persist are lost.
 */
using System;
using System.Collections;
using System.IO;
using System.IO.IsolatedStorage;

namespace IsolatedStorage
{
	// Keeps named settings as "key=value" lines in a file of the user's isolated storage.
	public class ConfigurationManager
	{
		private string m_strFile;
		private Hashtable m_values = new Hashtable();

		public static ConfigurationManager GetConfigurationManager(string name)
		{
			ConfigurationManager config = new ConfigurationManager();
			// For example, "Spc.Tests" becomes the file "Spc.Tests.config".
			config.m_strFile = name + ".config";

			IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly();
			if (store.GetFileNames(config.m_strFile).Length > 0)
			{
				StreamReader reader = new StreamReader(new IsolatedStorageFileStream(config.m_strFile, FileMode.Open, store));
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					int pos = line.IndexOf('=');
					// Splits at the first '=': "a=b=c" gives key "a" and value "b=c". Lines with
					// no '=' or a leading '=' are skipped, and a later line overwrites an earlier
					// one with the same key.
					if (pos > 0)
						config.m_values[line.Substring(0, pos)] = line.Substring(pos + 1);
				}
				reader.Close();
			}
			return config;
		}

		public int ReadInteger(string key, int defaultValue)
		{
			int value;
			// A missing key gives null, which TryParse rejects just as it rejects text such as
			// "seven", so both return the default.
			if (int.TryParse(m_values[key] as string, out value))
				return value;
			return defaultValue;
		}

		public void Write(string key, string value)
		{
			m_values[key] = value;
		}

		public void Persist()
		{
			IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForAssembly();
			// FileMode.Create truncates the file, so it ends up holding exactly the current
			// entries, in table order.
			StreamWriter writer = new StreamWriter(new IsolatedStorageFileStream(m_strFile, FileMode.Create, store));
			foreach (DictionaryEntry entry in m_values)
				writer.WriteLine(entry.Key + "=" + entry.Value);
			writer.Close();
		}
	}
}
