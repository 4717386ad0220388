/*
 * Models a decoration item and its placed instances as JsonUtility-serializable data. File
 * locations are computed on each read from FilePath.DataPath and modelAddress instead of being
 * stored, and DecConfig links to its Decoration through decId.
 */
using System;
using System.IO;
using UnityEngine;

namespace AppMain
{
	[Serializable]
	public class Decoration
	{
		public enum DecMediaType
		{
			Picture = 0,
			Webp = 1,
			Gif = 2,
			Mov = 3
		}

		public enum DecType
		{
			Custom = 0,
			Prefab = 1
		}

		public string id = "";
		public string name = "未命名";
		public string modelAddress = "";
		public int version;
		public string type = DecType.Prefab.ToString();
		public int layer;
		public string mediaType = DecMediaType.Picture.ToString();
		public float width;
		public float height;
		/// <summary>
		/// Any mediaType other than the Webp, Gif or Mov names, including an empty one, falls back
		/// to back.png.
		/// </summary>
		public string mediaPath { get { if (mediaType == DecMediaType.Webp.ToString()) { return dir + "/back.webp"; } else if (mediaType == DecMediaType.Gif.ToString()) { return dir + "/back.gif"; } else if (mediaType == DecMediaType.Mov.ToString()) { return dir + "/back.mov"; } else { return dir + "/back.png"; } } }
		public string icon { get { return dir + "/icon.png"; } }
		public string dir { get { return FilePath.DataPath + "/Decorations/" + modelAddress; } }
		public Vector3 pos = Vector3.zero;
		public Vector3 rot = Vector3.zero;

		public Decoration() { }

		/// <summary>
		/// Each call gets a fresh GUID as id, and the case id goes to modelAddress.
		/// </summary>
		public Decoration(string name, string caseid)
		{
			this.name = name;
			modelAddress = caseid;
			id = Guid.NewGuid().ToString();
		}


		/// <summary>
		/// Returns null if the file is missing; otherwise the result is always a plain Decoration,
		/// never a subclass.
		/// </summary>
		public static Decoration FromJsonPath(string path)
		{
			Decoration dec = null;
			if (File.Exists(path))
			{
				string json = File.ReadAllText(path);
				dec = JsonUtility.FromJson<Decoration>(json);
			}

			return dec;
		}


		public bool IsEventDec()
		{
			return this is EventDecoration;
		}
	}


	[Serializable]
	public class DecConfig
	{
		public string id;
		public string decId;
		public int layer;
		public float width;
		public float height;
		public float oriWidth;
		public float oriHeight;
		public Vector3 pos = Vector3.zero;
		public Vector3 rot = Vector3.zero;
		public Vector3 scale = Vector3.one;
		public bool isHide;

		public DecConfig() { id = Guid.NewGuid().ToString(); }

		/// <summary>
		/// Layer 0 counts as foreground; only negative layers do not.
		/// </summary>
		public bool IsFore() { return layer >= 0; }

	}
}
