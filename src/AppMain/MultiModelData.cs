/*
 * Groups a video path, an audio path, an output path and a list of model ids behind plain get/set
 * properties, with ToString giving a one-line summary of all four.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AppMain
{
    [SerializeField]
    public class MultiModelData
    {
        private string m_videoPath;
        private string m_audioPath;
        private string m_outputPath;
        private List<string> m_modelsId;
        
        public string VideoPath {
            get { return m_videoPath; }
            set { m_videoPath = value; }
        } 

        public string AudioPath
        {
            get { return m_audioPath; }
            set { m_audioPath = value; }
        }

        public string OutputPath
        {
            get { return m_outputPath; }
            set { m_outputPath = value; }
        }

        public List<string> ModelsId
        {
            get { return m_modelsId; }
            set { m_modelsId = value; }
        }

        public MultiModelData()
        {
            // Starting with an empty list lets ToString join model ids before any are set;
            // assigning null to ModelsId makes ToString throw.
            m_modelsId = new List<string>();
        }

        public override string ToString()
        {
            return string.Format("videoPath:{0} audioPath:{1} outputPath:{2} modelIds:{3}", VideoPath, AudioPath, m_outputPath, string.Join(",", m_modelsId.ToArray()));
        }
    }
}
