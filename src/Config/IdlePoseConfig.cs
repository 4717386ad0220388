/*
 * Builds a lazily created singleton of idle-pose rotations from the packaged IdlePose.json. Each
 * name maps to four consecutive floats in quaternions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Config {
[Serializable]
public class IdlePose {
	public List<string> names;
	public List<float> quaternions;
}

public class IdlePoseConfig {
	public IdlePose m_PoseData;

	public List<Quaternion> m_PoseQuat;
	private static IdlePoseConfig m_Instance = null;

	private static string m_FileName = FilePath.AssetsPath + "Others/IdlePose.json";

	public static IdlePoseConfig GetInstance () {
		if (m_Instance == null) {
			m_Instance = CreateConfig();
		}

		return m_Instance;
	}

	private static IdlePoseConfig CreateConfig () {
		IdlePoseConfig ins = null;
		try {
			string config = File.ReadAllText(m_FileName);
			ins = new IdlePoseConfig();
			ins.m_PoseData = JsonUtility.FromJson<IdlePose>(config);
			ins.m_PoseQuat = new List<Quaternion>();
			for (int i = 0; i < ins.m_PoseData.names.Count; i++) {
				// For names[i], floats i*4 to i*4+3 are read as x, y, z, w. The first three are
				// negated, giving the conjugate: [0.1, 0.2, 0.3, 0.9] becomes (-0.1, -0.2, -0.3,
				// 0.9).
				Quaternion rot = new Quaternion(-ins.m_PoseData.quaternions[i * 4], -ins.m_PoseData.quaternions[i * 4 + 1],
				                                -ins.m_PoseData.quaternions[i * 4 + 2], ins.m_PoseData.quaternions[i * 4 + 3]);
				ins.m_PoseQuat.Add(rot);
			}
		}
		catch (Exception e) {
			// If reading the file fails, ins stays null, and GetInstance tries again on its next
			// call. A later failure returns a partly filled instance.
			Debug.LogError(e.ToString());
		}

		return ins;
	}
}
}
