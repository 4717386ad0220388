/*
 * Runs expression mapping and playback for the current role, keeping the chosen role type in
 * curType. For VRM, ActiveExpMapping loads the role, places a reference copy of a default role
 * beside it, and flags both drive components as mapping. SwitchMappingMode and ExitExpMapping
 * later toggle or undo that setup, so they rely on ActiveExpMapping having run first. The Play
 * methods send an index or mapping data to the drive that matches curType. The Live2D helpers read
 * special pose files, report expression state as strings or JSON through MemoryMapper, and trigger
 * special expressions.
 */
using Newtonsoft.Json;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UniGLTF;
using UnityEngine;
using VRM;

namespace AppMain
{
    public class RoleExpManager : RoleManager
    {
        private static GameObject dfuRole;    //默认角色
        private static GameObject expRole;    //表情数据角色
        private static string curType;
        public static void ActiveExpMapping(int index, string type)
        {
            // Later calls branch on this value, so Exit, Switch and the Play methods act on the
            // role type chosen here. It is compared against enum names as strings.
            curType = type;
            if (type == RoleType.VRM.ToString())
            {
                RoleManager.ActiveVRM(index, false);
                if (RoleManager.roleCurrent)
                {
                    // For these role types the Animator is turned off during mapping, so it cannot
                    // drive the model while expressions are set by hand.
                    if (SceneData.data.cache.roleType == 0 ||
                        SceneData.data.cache.roleType == 3)
                    {
                        roleCurrent.GetComponent<Animator>().enabled = false;
                    }
                }
                // The reference role is scaled from the current role's height so the two appear at
                // a similar size.
                ActiveExpDefault(GetCurRoleHeight());

                ViewInteractive.GetInstance().EnterMappingMode();
                // The reference role may carry either drive type. Only the first one found is
                // flagged.
                if (dfuRole.GetComponent<DefaultRoleDrive>() != null)
                {
                    dfuRole.GetComponent<DefaultRoleDrive>().isMapping = true;
                }
                else if (dfuRole.GetComponent<vrmDrive>() != null)
                {
                    dfuRole.GetComponent<vrmDrive>().isMapping = true;
                }
                roleCurrent.GetComponent<vrmDrive>().isMapping = true;
            }
            else if (type == RoleType.Live2D.ToString())
            {
                RoleManager.ActiveLive2D(index);
                // The Live2D drive sits on a child object, so the lookup searches children.
                roleCurrent.GetComponentInChildren<live2Ddrive>().isMapping = true;
            }
        }
        /// <summary>
        /// Undoes ActiveExpMapping for the type stored in curType. The VRM branch destroys the
        /// reference role. The Live2D branch only clears the flag.
        /// </summary>
        public static void ExitExpMapping()
        {
            if (curType == RoleType.VRM.ToString())
            {
                GameObject.Destroy(dfuRole);
                RoleManager.roleCurrent.GetComponent<vrmDrive>().isMapping = false;
                // Preview mode is entered when SwitchMappingMode is called with false. Here it is
                // left only if the drive is not in mapping mode, then mapping mode itself is
                // exited.
                if (!RoleManager.roleCurrent.GetComponent<vrmDrive>().isMappingMode)
                {
                    ViewInteractive.GetInstance().ExitMappingPreviewMode();
                }
                ViewInteractive.GetInstance().ExitMappingMode();
            }
            else if (curType == RoleType.Live2D.ToString())
            {
                RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>().isMapping = false;
            }
        }
        /// <summary>
        /// When true, the reference role is shown and preview mode is left. When false, the
        /// reference role is hidden and preview mode is entered. For VRM the config is stored on
        /// the drive before the flag changes.
        /// </summary>
        public static void SwitchMappingMode(RuntimeConfig runtimeConfig,bool isMappingMode)
        {
            if (curType == RoleType.VRM.ToString())
            {
                RoleManager.roleCurrent.GetComponent<vrmDrive>().tempRuntimeConfig = runtimeConfig;
                RoleManager.roleCurrent.GetComponent<vrmDrive>().isMappingMode = isMappingMode;
            }
            ShowExeDefault(isMappingMode);
            if (isMappingMode)
            {
                ViewInteractive.GetInstance().ExitMappingPreviewMode();
            }
            else
            {
                ViewInteractive.GetInstance().EnterMappingPreviewMode();
            }
        }
        /// <summary>
        /// Once ExitExpMapping has destroyed dfuRole, Unity's overloaded null check treats it as
        /// null, so this becomes a no-op.
        /// </summary>
        private static void ShowExeDefault(bool isShow)
        {
            if (dfuRole != null)
            {
                dfuRole.SetActive(isShow);
            }
        }
        /// <summary>
        /// Default roles are loaded on first use if the dictionary is still empty. The copy sits
        /// 0.7 to the right of the origin and is scaled by roleHeight / 1.7. A height of 1.7 gives
        /// scale 1, and 0.85 gives 0.5.
        /// </summary>
        public static void ActiveExpDefault(float roleHeight)
        {
            if (RoleManager.defaultRoles.Count == 0)
            {
                RoleManager.InitRoles();
            }
            dfuRole = UnityEngine.Object.Instantiate(RoleManager.defaultRoles["波兔"]) as GameObject;
            if (dfuRole != null)
            {
                dfuRole.transform.localPosition = new Vector3(0.7f, 0, 0);
                dfuRole.transform.localScale = Vector3.one * roleHeight / 1.7f;
                dfuRole.transform.localRotation = Quaternion.Euler(0, 0, 0);
            }
        }
        /// <summary>
        /// An index past the end of the role list does nothing. Otherwise the VRM file is read as
        /// bytes, parsed as GLB and loaded. Its root becomes roleCurrent with a reset transform and
        /// a new vrmDrive bound to that role's data.
        /// </summary>
        public static void ActiveExpRole(int index)
        {
            if (RoleManager.defaultRoles.Count == 0)
            {
                RoleManager.InitRoles();
            }
            if (index < VRMRoleData.data.roles.Count)
            {
                VRMImporterContext context = new VRMImporterContext();
                byte[] path = File.ReadAllBytes(VRMRoleData.data.roles[index].vrm);
                context.ParseGlb(path);
                context.Load();
                context.ShowMeshes();
                context.EnableUpdateWhenOffscreen();
                context.ShowMeshes();
                RoleManager.roleCurrent = context.Root;
                roleCurrent.transform.localPosition = new Vector3(0, 0, 0);
                roleCurrent.transform.localScale = Vector3.one;
                roleCurrent.transform.localRotation = Quaternion.Euler(0, 0, 0);
                roleCurrent.AddComponent<vrmDrive>().vrmRole = VRMRoleData.data.roles[index];
            }
        }
        /// <summary>
        /// Plays the same expression index on the reference role, so it can be compared with the
        /// mapped role.
        /// </summary>
        public static void PlayExpDefault(int index)
        {
            if (curType == RoleType.VRM.ToString())
            {
                if (dfuRole.GetComponent<DefaultRoleDrive>() != null)
                {
                    dfuRole.GetComponent<DefaultRoleDrive>().PlayExpBlendShape(index);
                }
                else if (dfuRole.GetComponent<vrmDrive>() != null)
                {
                    dfuRole.GetComponent<vrmDrive>().PlayExpBlendShape(index);
                }
            }
        }
        public static void PlayExpExpandRole(int index)
        {

        }
        /// <summary>
        /// Only this index overload also handles Live2D. The overloads below act only when curType
        /// is VRM and ignore every other type.
        /// </summary>
        public static void PlayExpRole(int index)
        {
            if (curType == RoleType.VRM.ToString())
            {
                RoleManager.roleCurrent.GetComponent<vrmDrive>().PlayExpBlendShape(index);
            }
            else if (curType == RoleType.Live2D.ToString())
            {
                RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>().PlayExpBlendShape(index);
            }
        }
        public static void PlayExpRole(BSMapperList bsMapper)
        {
            if (curType == RoleType.VRM.ToString())
            {
                RoleManager.roleCurrent.GetComponent<vrmDrive>().PlayExpBlendShape(bsMapper);
            }
        }
        public static void PlayExpRole(BsQudongElement bsEle)
        {
            if (curType == RoleType.VRM.ToString())
            {
                RoleManager.roleCurrent.GetComponent<vrmDrive>().PlayExpBlendShape(bsEle);
            }
        }

        public static void PlayExpRole(BSMapMeta mapMeta)
        {
            if (curType == RoleType.VRM.ToString())
            {
                RoleManager.roleCurrent.GetComponent<vrmDrive>().PlayExpBlendShape(mapMeta);
            }
        }
        /// <summary>
        /// The pose list is rebuilt only when the file exists. Whitespace runs in each line are
        /// collapsed to one space before splitting. Token 0 must match the command name in any
        /// letter case, token 2 is the pose name with single quotes removed, and tokens 3 and 4 are
        /// the off and on values. For example, "SET_SPECIAL_POSE_PARAM a 'Smile' 0 1" gives name
        /// Smile, off 0 and on 1. A line with leading whitespace yields an empty first token, so it
        /// is skipped.
        /// </summary>
        public static void InitLive2DSpecialPose(Live2DRole role)
        {
            if(File.Exists(role.specialPose))
            { 
                role.specialPosesSet = new List<SpecialPose>();
                List<string> posesLines = FileUtils.FileReadByLine(role.specialPose);
                if (posesLines != null)
                {
                    int i = 1;
                    foreach (var line in posesLines)
                    {
                        SpecialPose specialPose = new SpecialPose();
                        Regex regex = new Regex("[\\s]+");
                        string[] lines = regex.Replace(line, " ").Split(' ');
                        if (lines[0].ToLower() == "set_special_pose_param")
                        {
                            try
                            {
                                // The counter advances before the values are parsed. A line that
                                // fails after this point still uses up a number, so ids can have
                                // gaps.
                                specialPose.id = i;
                                specialPose.name = "表情" + i++;
                                specialPose.poseName = lines[2].Replace("'", "");
                                // float.Parse uses the invariant culture. A missing field or a
                                // bad number throws, is logged, and only that line is lost.
                                specialPose.offParam = float.Parse(lines[3], CultureInfo.InvariantCulture);
                                specialPose.onParam = float.Parse(lines[4], CultureInfo.InvariantCulture);
                                role.specialPosesSet.Add(specialPose);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex);
                            };
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns true only for role type 2 when the drive has at least one special expression.
        /// </summary>
        public static bool CheckLive2DSpecialPose()
        {
            if (SceneData.data.cache.roleType == 2)
            {
                live2Ddrive drive = RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>();
                if (drive.specialExpDict != null && drive.specialExpDict.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
        public static void GetLive2DIconPath()
        {
            // The icon value is serialized to JSON, so a string arrives quoted, before it is
            // written to the shared memory.
            string result = JsonConvert.SerializeObject(roleCurrent.GetComponentInChildren<live2Ddrive>().live2DRole.icon);
            MemoryMapper.WriteString(result);
        }
        public static void L2dSpecialExpCount()
        {
            // The count is written as plain text, not as JSON.
            string result = roleCurrent.GetComponentInChildren<live2Ddrive>().live2DRole.specialPosesSet.Count.ToString();
            MemoryMapper.WriteString(result);
        }
        /// <summary>
        /// Writes a JSON array of the keys whose current value is within 0.01 of their on value.
        /// For example, with on 1 and current 0.995 the key is included. For any role type other
        /// than 2 it writes [].
        /// </summary>
        public static void ReturnLive2DExp()
        {
            List<int> activeExps = new List<int>();
            if (SceneData.data.cache.roleType == 2)
            {
                live2Ddrive drive = RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>();
                if (drive.specialExpDict != null)
                {
                    foreach (var item in drive.specialExpDict)
                    {
                        if(Math.Abs(item.Value.curValue - item.Value.onValue)<0.01f)
                        {
                            activeExps.Add(item.Key);
                        }
                    }
                }
            }
            string result = JsonConvert.SerializeObject(activeExps);
            MemoryMapper.WriteString(result);
        }
        public static void UpdateL2dExpView(string expIndex)
        {
            // The index string is sent as the notification body.
            Facade.Instance.SendNotification("toggle_live2dSpcialexp", expIndex);
        }
        /// <summary>
        /// Both branches can run: the Live2D drive and the hand-drawn expression handler are
        /// checked separately.
        /// </summary>
        public static void PlayNumExp(int expIndex)
        {
            live2Ddrive drive = RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>();
            if (drive)
            {
                drive.PlaySpeExp(expIndex);
            }
            if (RoleManager.roleCurrent.GetComponentInChildren<VirtualArchorHandler>())
            {
                ExpressionManager.GetInstance().PlayShouhuiExp(expIndex);
            }
        }
        public static void PlayL2dSpeExp(int expIndex)
        {
            RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>().PlaySpeExp(expIndex);
            // The notification is sent after the expression starts, for listeners that update the
            // expression type.
            Facade.Instance.SendNotification("exp_changeType");
        }
        public static void PlayL2dSpeExp(int expIndex,bool play)
        {
            RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>().PlaySpeExp(expIndex,play);
        }
        public static void StopL2dSpeExp(int expIndex)
        {
            // The null-conditional call makes this a no-op when the current role has no Live2D
            // drive.
            RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>()?.StopSpeExp(expIndex);
        }
    }
}
