/*
 * Handles the pending file list from the init-files JSON synchronously on entry. Each entry that
 * needs unzipping is extracted, its archive is deleted, and talking-head library info is written.
 * The list is then cleared and saved, so each entry is handled once, and the next update moves to
 * ProcedureDefault.
 */
using System.IO;
using JYCommon;
using AppMain;
using ObsaTo.HotUpdate;
using UnityEngine;

namespace ObsaTo
{
    public class ProcedureHandlerFiles : JYProcedureBase
    {
        private bool m_ShouldChangeState;


        public override void OnEnter(IFsm<ProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            // 解压需要的文件
            HandlerFiles();
            m_ShouldChangeState = true;
        }
        /// <summary>
        /// 解压需要的文件
        /// </summary>
        public void HandlerFiles()
        {
            Config.HandlerInitFilesData.Json2Instance();
            for (int i = 0; i < Config.HandlerInitFilesData.HandlerInitFiles().fileInfos.Count; ++i)
            {
                Config.HandlerFileInfo info = Config.HandlerInitFilesData.HandlerInitFiles().fileInfos[i];
                if (info.IsNeedUnZip())
                {
                    ZipFiles(info.srcPath, info.dstPath);
                    // Deletion runs whether or not ZipFiles found the archive.
                    FileUtils.DeleteFile(info.srcPath);
                    // Runs once per unzipped entry, each time with the same md5 data from the
                    // global config.
                    TalkingHeadManager.Instance2JsonLibsInfo(Config.GlobalConfigData.GlobalConfig().talkingHeadData.libsMd5);
                }
            }
            Config.HandlerInitFilesData.HandlerInitFiles().fileInfos.Clear();
            Config.HandlerInitFilesData.Instance2Json();
        }
        
        private void ZipFiles(string resDownloadFile, string targetDir)
        {
            if (File.Exists(resDownloadFile))
            {
                ZipUtils.UnZip(resDownloadFile, targetDir);
            }
        }

        public override void OnUpdate(IFsm<ProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            if (m_ShouldChangeState)
            {
                ChangeState<ProcedureDefault>(procedureOwner);
            }
        }
    }
}
