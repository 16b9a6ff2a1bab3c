// Stand-in for the engine's Resources and TextAsset: Resources.Load reads a file under the Resources folder
// beside the program (src/Resources, copied to the output) and gives it as a TextAsset; a prefab of the folder is
// an object the scene keeps under an inactive root named "Resources", at its path there.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_Bytes = bytes;
		}

		public byte[] bytes { get { return m_Bytes; } }
		public string text { get { return new UTF8Encoding(false).GetString(m_Bytes).TrimStart('\uFEFF'); } }
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			string file = Path.GetFileName(path);
			if (Directory.Exists(folder))
				foreach (string candidate in Directory.GetFiles(folder, file + ".*"))
					if (Path.GetFileNameWithoutExtension(candidate) == file)
						return new TextAsset(file, File.ReadAllBytes(candidate));
			foreach (GameObject root in Engine.AllObjects())
			{
				Transform prefab = root != null && root.name == "Resources" && root.transform.parent == null ? root.transform.Find(path) : null;
				if (prefab != null)
					return prefab.gameObject;
			}
			return null;
		}
	}
}
