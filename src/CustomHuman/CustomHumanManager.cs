using System.Collections.Generic;
using AppMain;
using UnityEngine;

namespace CustomHuman
{
    /// <summary>
    /// The face-build parts: where the downloaded part files lie (one root per sex in the data folder) and the
    /// parts loaded from their JSON files, by name. A child of AppManager.
    /// </summary>
    public class CustomHumanManager : MonoBehaviour
    {
        private static CustomHumanManager instance;

        private readonly Dictionary<string, ComponentInfo> m_Components = new Dictionary<string, ComponentInfo>();

        public static CustomHumanManager GetInstance()
        {
            if (instance == null)
            {
                instance = FindObjectOfType<CustomHumanManager>();
            }
            return instance;
        }

        private void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Folder the downloaded part archives are copied into, ending with a slash.
        /// </summary>
        public string GetRootPath(bool isMale)
        {
            return FilePath.DataPath + (isMale ? CustomHumanConfig.root_path_male : CustomHumanConfig.root_path);
        }

        /// <summary>
        /// Folder of the part images and their JSON files, ending with a slash.
        /// </summary>
        public string GetPngRootPath(bool isMale)
        {
            return GetRootPath(isMale) + CustomHumanConfig.tex_path;
        }

        /// <summary>
        /// Folder of the shared eye UV files, ending with a slash.
        /// </summary>
        public string GetFaceUvPath(bool isMale)
        {
            return GetRootPath(isMale) + CustomHumanConfig.eye_uv_path;
        }

        /// <summary>
        /// Registers a part loaded from its JSON file, replacing an earlier one of the same name.
        /// </summary>
        public void InitData(ComponentInfo info)
        {
            m_Components[info.name] = info;
        }

        /// <summary>
        /// The registered part of that name, or null.
        /// </summary>
        public ComponentInfo GetComponentInfoByName(string name)
        {
            ComponentInfo info;
            if (name != null && m_Components.TryGetValue(name, out info))
            {
                return info;
            }
            return null;
        }

        /// <summary>
        /// Writes the role into the local role list: it replaces the stored role with the same id, or is added
        /// when there is none. The caller saves the list (CustomRoleData.Instance2Json).
        /// </summary>
        public void UpdateRoleData(CustomRole role)
        {
            if (CustomRoleData.data == null)
            {
                CustomRoleData.Json2Instance();
            }
            int index = CustomRoleData.data.roles.FindIndex(f => f.id == role.id);
            if (index >= 0)
            {
                CustomRoleData.data.roles[index] = role;
            }
            else
            {
                CustomRoleData.data.AddItem(role);
            }
        }

        /// <summary>
        /// Orders part styles by their number ("10" before "203"); styles that are not numbers come after, in text
        /// order.
        /// </summary>
        public class InfoLayerComp : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                int a, b;
                bool isNumberA = int.TryParse(x, out a);
                bool isNumberB = int.TryParse(y, out b);
                if (isNumberA && isNumberB)
                {
                    return a.CompareTo(b);
                }
                if (isNumberA != isNumberB)
                {
                    return isNumberA ? -1 : 1;
                }
                return string.CompareOrdinal(x, y);
            }
        }

        /// <summary>
        /// The reverse of InfoLayerComp.
        /// </summary>
        public class InfoLayerCompDesc : IComparer<string>
        {
            private readonly InfoLayerComp m_Comp = new InfoLayerComp();

            public int Compare(string x, string y)
            {
                return m_Comp.Compare(y, x);
            }
        }
    }
}
