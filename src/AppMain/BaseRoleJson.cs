/*
 * Abstract base for serialized role records. Subclasses supply the role type, default flag,
 * directory, icon and clone. The concrete methods here derive everything else from GetRoleType and
 * IsDefault: the cloud resource kind, settings page, tab, 2D and common or special feature flags,
 * a display label and the storage state. The special-feature checks downcast to Live2DRole or
 * CustomRole according to the reported role type, so a subclass's GetRoleType must match its
 * actual class.
 */
using System;
using DG.Tweening;

using UnityEngine;
namespace AppMain {
    [Serializable]
    public abstract class BaseRoleJson {

        public string name="默认";
        /// <summary>
        /// New instances start local-only: with isLocal true and isCloud false, state reports
        /// LocalOnly.
        /// </summary>
        public bool isLocal =true;
        public string id;
        public bool isCloud = false;// 是否是服务器的数据
        public abstract bool IsDefault();
        public abstract string GetDir();
        public abstract string GetIcon();
        public abstract RoleType GetRoleType();
        public abstract BaseRoleJson Clone();
        public string modelAddress;
        /// <summary>
        /// Maps the role type to a cloud resource kind. Types with no case, such as Default or
        /// TALKINGHEAD, yield Invalid.
        /// </summary>
        public Cloud.CloudResType GetCloudResType() {

            Cloud.CloudResType type = Cloud.CloudResType.Invalid;
            switch(this.GetRoleType()) {
                case RoleType.Custom:
                    //这是一个普通的psd人物
                    type = Cloud.CloudResType.Psd;
                    break;
                case RoleType.Live2D:
                    type = Cloud.CloudResType.Live2D;
                    break;
                // Falls through, so WELTERIA and PIANLAN_TEMPLATE both map to Welteria.
                case RoleType.WELTERIA:
                    //这是一个拼脸的人物
                case RoleType.PIANLAN_TEMPLATE:
                    type = Cloud.CloudResType.Welteria;
                    break;
                case RoleType.VRM:
                    type = Cloud.CloudResType.Vrm;
                    break;
                default:
                    break;
            }
            return type;
        }


        /// <summary>
        /// Built-in Custom and Live2D roles get no settings page, since IsDefault excludes them;
        /// WELTERIA and VRM get one regardless.
        /// </summary>
        public RoleSettingType GetRoleSettingType() {
            RoleSettingType type = RoleSettingType.Invalid;
            RoleType roleType = this.GetRoleType();
            if (roleType == RoleType.WELTERIA)
            {
                type = RoleSettingType.FaceBuildSetting;
            }
            else if (roleType == RoleType.Custom && !this.IsDefault())
            {
                type = RoleSettingType.PsdUploadSetting;
            }
            else if(roleType == RoleType.Live2D && !this.IsDefault())
            {
                type = RoleSettingType.Live2dSetting;
            }
            else if(roleType == RoleType.VRM)
            {
                type = RoleSettingType.ExpMaping;
            }
            return type;
        }
        /// <summary>
        /// Branch order decides the tab. WELTERIA is checked first, then any role whose IsDefault
        /// is true goes to Tab_Default whatever its type, so a default VRM role lands there rather
        /// than in Tab_VRM. By the time the Custom and Live2D branches run, IsDefault is already
        /// known to be false. Unmatched types return Tab_Null.
        /// </summary>
        public TabIndex GetRoleTabIndex()
        {
            TabIndex index = TabIndex.Tab_Null;
            RoleType roleType = this.GetRoleType();
            if (roleType == RoleType.WELTERIA)
            {
                index = TabIndex.Tab_WelteRia;
            }
            else if (this.IsDefault())
            {
                index = TabIndex.Tab_Default;
            }
            else if (roleType == RoleType.Custom && !this.IsDefault())
            {
                index = TabIndex.Tab_Custom;
            }
            else if (roleType == RoleType.Live2D && !this.IsDefault())
            {
                index = TabIndex.Tab_Live2D;
            }
            else if (roleType == RoleType.VRM)
            {
                index = TabIndex.Tab_VRM;
            }

            return index;
        }

        /// <summary>
        /// True for Default, Custom, WELTERIA, Live2D and PIANLAN_TEMPLATE; VRM, TALKINGHEAD and
        /// every other type count as not 2D.
        /// </summary>
        public bool Is2D() {

            if (this.GetRoleType() == RoleType.Default ||
                this.GetRoleType() == RoleType.Custom ||
                this.GetRoleType() == RoleType.WELTERIA ||
                this.GetRoleType() == RoleType.Live2D ||
                this.GetRoleType() == RoleType.PIANLAN_TEMPLATE) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Short type label. WELTERIA and PIANLAN_TEMPLATE share one label, and types without a
        /// case fall back to the enum member's name through ToString.
        /// </summary>
        public string GetRoleTypeStr() {

            string typeStr = "";
            RoleType roleType = this.GetRoleType();

            switch (roleType)
            {
                
                case RoleType.Default:
                    typeStr = "预设";
                    break;

                case RoleType.Custom:
                    typeStr = "psd";
                    break;
                case RoleType.Live2D:
                    typeStr = "live2d";
                    break;
                case RoleType.WELTERIA:
                case RoleType.PIANLAN_TEMPLATE:
                    typeStr = "拼脸";
                    break;
                case RoleType.VRM:
                    typeStr = "vrm";
                    break;
                default:
                    typeStr = roleType.ToString();
                    break;                
            }
            return typeStr;
        }


        //是否有普通动作
        public bool HaveCommonAction() {
            // The result is exactly the negation of Is2D: the same five types give false and every
            // other type gives true.
            bool flag=false;
            if (this.GetRoleType() == RoleType.Default ||
                this.GetRoleType() == RoleType.Custom ||
                this.GetRoleType() == RoleType.WELTERIA ||
                this.GetRoleType() == RoleType.Live2D ||
                this.GetRoleType() == RoleType.PIANLAN_TEMPLATE) {
                flag= false;
            }else{
                flag= true;
            }
            return flag;
        }
        //是否有普通表情
        public bool HaveCommonExp() {
            // Only TALKINGHEAD reports no common expressions; every other type, including ones
            // without a case elsewhere, reports true.
            bool flag=false;
            if (this.GetRoleType() == RoleType.TALKINGHEAD) {
                flag= false;
            }else{
                flag= true;
            }
            return flag;
        }

        /// <summary>
        /// Only Live2D roles can have special actions. The role is viewed as a Live2DRole and
        /// counts only if specialActionsSet is non-null and holds at least one entry.
        /// </summary>
        public bool HaveSpecialAction() {
            if (this.GetRoleType() == RoleType.Live2D) {
                Live2DRole role = this as Live2DRole;
                if (role.specialActionsSet != null && role.specialActionsSet.Count > 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Custom roles are checked through the shouhuiExps list and Live2D roles through
        /// specialPosesSet. Either list must be non-null with at least one entry, and every other
        /// type returns false.
        /// </summary>
        public bool HaveSpecialExp() {
            if (this.GetRoleType() == RoleType.Custom) {
                CustomRole role = this as CustomRole;
                if (role.shouhuiExps != null && role.shouhuiExps.Count > 0) {
                    return true;
                }
            } else if (this.GetRoleType() == RoleType.Live2D) {
                Live2DRole role = this as Live2DRole;
                if (role.specialPosesSet != null && role.specialPosesSet.Count > 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Computed on each read: both flags set gives LocalAndCloud, isCloud alone gives
        /// CloudOnly, and isLocal alone or neither flag gives LocalOnly.
        /// </summary>
        public StorageState state {
            get {
                if (isLocal && isCloud) {
                    return StorageState.LocalAndCloud;
                }else if (isCloud) {
                    return StorageState.CloudOnly;
                }else {
                    return StorageState.LocalOnly;
                }
            }
        }
    }
}
