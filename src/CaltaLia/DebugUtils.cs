/*
 * Builds a tab-indented text listing of a directory tree, with sizes in megabytes of 1,000,000
 * bytes. The text is held in a static buffer that ListDirectory clears before each run. Each
 * directory line shows the total of its own files only, and its subdirectories are listed before
 * its files.
 */
using System.IO;

namespace CaltaLia
{
	public static class DebugUtils
	{
		private static string outputListDir = string.Empty;

		private static void ListDirRecursive(string path, int depth)
		{
			try
			{
				DirectoryInfo d = new DirectoryInfo(path);

				if (d != null)
				{
					float length = 0;

					foreach (FileInfo o in d.GetFiles())
					{
						length += o.Length;
					}

					outputListDir += new string('\t', depth);
					outputListDir += d.Name
						+ " : files size = " + (length/1000000).ToString("F4") + " MB";
					outputListDir += "\n";

					foreach (DirectoryInfo o in d.GetDirectories())
					{
						ListDirRecursive(o.FullName, depth + 1);
					}

					foreach (FileInfo o in d.GetFiles())
					{
						outputListDir += new string('\t', depth + 1);
						outputListDir += o.Name
							+ " : size = " + (o.Length/1000000f).ToString("F4") + " MB";
						outputListDir += "\n";
					}
				}
			}
			catch (IOException e)
			{
				// IOException text goes into the listing, while other exceptions leave it
				// unchanged.
				outputListDir += e;
			}
			catch
			{

			}
		}

		public static string ListDirectory(string path)
		{
			outputListDir = string.Empty;
			ListDirRecursive(path, 1);
			return outputListDir;
		}
	}
}
