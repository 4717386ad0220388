/*
 * Holds remembered scene and role selections plus decoration placements; sceneIndex and sceneName
 * copy the static defaults when each instance is created.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AppMain
{
	[Serializable]
	public class SceneCache
	{
		public static int defSceneIndex = 1;
		public static string defSceneName = "Translation";

		public string roleIndex = "2";
		public string roleName = "";
		public int roleType;
		public int sceneIndex = defSceneIndex;
		public string sceneName = defSceneName;
		public int tabIndex;
		public bool isPublicRole;
		public int annoVer;
		public bool annoVerRead;
		public List<DecConfig> decConfigs = new List<DecConfig>();
	}
}
