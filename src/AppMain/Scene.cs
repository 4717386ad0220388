using System;
using UnityEngine;

namespace AppMain
{
	/// <summary>
	/// A background scene: a picture or a video in its folder under the data path, with a backdrop colour.
	/// Like Decoration, the public fields are written out and the computed path properties are not.
	/// </summary>
	[Serializable]
	public class Scene
	{
		public enum SceneMediaType
		{
			Picture,
			Video,
		}

		public string name = "";
		public string mediaType = SceneMediaType.Picture.ToString();
		public Color color = Color.white;

		public string mediaPath { get { return mediaType == SceneMediaType.Video.ToString() ? dir + "/back.mp4" : dir + "/back.png"; } }
		public string dir { get { return FilePath.DataPath + "/Scenes/" + name; } }
	}
}
