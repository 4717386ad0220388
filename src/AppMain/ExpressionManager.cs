using PureMVC.Patterns;
using UnityEngine;

namespace AppMain
{
    /// <summary>
    /// Plays expressions on the current role: the common expressions (ExpressionData) on the default 3D roles (and,
    /// from hotkeys and gifts, on Live2D and VRM roles), and the hand-drawn expressions (CustomRole.shouhuiExps) on
    /// PSD roles. Playing the expression that is already on takes it off again. The Update*View methods run in the
    /// menu, called across processes by class name (which therefore must stay ExpressionManager), and tell the
    /// expression lists what was played.
    /// </summary>
    public class ExpressionManager
    {
        private static ExpressionManager instance;

        /// <summary>
        /// Id of the common expression that is on; null when none.
        /// </summary>
        private string curExpId;

        /// <summary>
        /// Id of the hand-drawn expression that is on; null when none.
        /// </summary>
        private string curShouhuiId;

        public static ExpressionManager GetInstance()
        {
            if (instance == null)
            {
                instance = new ExpressionManager();
            }
            return instance;
        }

        /// <summary>
        /// Start-up: loads the common expressions and forgets what was on.
        /// </summary>
        public static void init()
        {
            ExpressionData.Json2Instance();
            GetInstance().curExpId = null;
            GetInstance().curShouhuiId = null;
        }

        /// <summary>
        /// Plays the common expression with this id on a default 3D role. Unknown ids and roles without a
        /// DefaultRoleDrive are logged and ignored.
        /// </summary>
        public void playExp(string expId)
        {
            DefaultRoleDrive drive = RoleManager.roleCurrent != null ? RoleManager.roleCurrent.GetComponentInChildren<DefaultRoleDrive>() : null;
            PlayCommon(expId, drive != null ? drive.PlayExpBlendShape : (System.Action<int>)null);
        }

        /// <summary>
        /// Plays the common expression with this id through a drive's PlayExpBlendShape (its place in the list,
        /// or -1 to take it off). Unknown ids and a missing drive are logged and ignored.
        /// </summary>
        private void PlayCommon(string expId, System.Action<int> play)
        {
            if (ExpressionData.data == null)
            {
                ExpressionData.Json2Instance();
            }
            int index = ExpressionData.data.exps.FindIndex(f => f.id == expId);
            if (index < 0 || play == null)
            {
                Debug.Log("表情不适用: " + expId);
                return;
            }
            Facade.Instance.SendNotification("exp_changeType");
            if (curExpId == expId)
            {
                curExpId = null;
                play(-1);
                return;
            }
            curExpId = expId;
            play(index);
        }

        /// <summary>
        /// A hotkey's or gift's expression on whatever role is shown: a common expression on a default 3D, Live2D or
        /// VRM role, a hand-drawn one (by id) on a PSD role.
        /// </summary>
        public void playExpAll(string mapId)
        {
            if (RoleManager.roleCurrent == null)
            {
                return;
            }
            if (RoleManager.roleCurrent.GetComponentInChildren<DefaultRoleDrive>() != null)
            {
                playExp(mapId);
            }
            else if (RoleManager.roleCurrent.GetComponentInChildren<VirtualArchorHandler>() != null)
            {
                PlayShouhuiExp(mapId);
            }
            else if (RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>() != null)
            {
                PlayCommon(mapId, RoleManager.roleCurrent.GetComponentInChildren<live2Ddrive>().PlayExpBlendShape);
            }
            else if (RoleManager.roleCurrent.GetComponent<vrmDrive>() != null)
            {
                PlayCommon(mapId, RoleManager.roleCurrent.GetComponent<vrmDrive>().PlayExpBlendShape);
            }
            else
            {
                Debug.Log("表情不适用");
            }
        }

        /// <summary>
        /// Plays the current PSD role's hand-drawn expression at this place in its list (0 is the first).
        /// Out-of-range numbers and other roles are ignored.
        /// </summary>
        public void PlayShouhuiExp(int index)
        {
            CustomRole role = RoleManager.CurRole as CustomRole;
            if (role == null || role.shouhuiExps == null || index < 0 || index >= role.shouhuiExps.Count)
            {
                Debug.Log("该序号 " + index + " 无法匹配对应表情");
                return;
            }
            Play(role.shouhuiExps[index]);
        }

        /// <summary>
        /// A number is the expression's place in the list, as in PlayShouhuiExp(int); other text is its id.
        /// </summary>
        public void PlayShouhuiExp(string index)
        {
            if (int.TryParse(index, out int i))
            {
                PlayShouhuiExp(i);
                return;
            }
            CustomRole role = RoleManager.CurRole as CustomRole;
            ShouhuiExp exp = role != null && role.shouhuiExps != null ? role.shouhuiExps.Find(f => f.id == index) : null;
            if (exp == null)
            {
                Debug.Log("无法匹配对应表情: " + index);
                return;
            }
            Play(exp);
        }

        private void Play(ShouhuiExp exp)
        {
            Facade.Instance.SendNotification("exp_changeType");
            bool on = curShouhuiId != exp.id;
            curShouhuiId = on ? exp.id : null;
            foreach (VirtualArchorHandler handler in RoleManager.roleCurrent.GetComponentsInChildren<VirtualArchorHandler>())
            {
                handler.PlayShouhuiExp(on ? exp : null);
            }
        }

        public static void UpdateL2dExpView(string expIndex)
        {
            Facade.Instance.SendNotification("toggle_live2dSpcialexp", expIndex);
        }

        public static void UpdatePsdExpView(string expIndex)
        {
            Facade.Instance.SendNotification("toggle_psdExp", expIndex);
        }

        public static void UpdateDefaultExpView(string expId)
        {
            Facade.Instance.SendNotification("toggle_defaultExp", expId);
        }
    }
}
