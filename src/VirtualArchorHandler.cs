using System.Collections;
using System.Collections.Generic;
using AppMain;
using PelsaNia;
using UnityEngine;

/// <summary>
/// Face and body drive of a PSD or face-built role (on the loaded model, see CustomRoleLoader). Each frame it turns
/// the tracked face into the model's pose: head yaw, roll and pitch (extended values, radians) scaled per side by
/// the role's parameters (RoleManager.ParamApplyModel) and spread over the hip, spine, chest, neck and head by
/// their flex weights; mouth openness from the jaw channel through jawYBias, jawYGain and jawYMax; brows through
/// their bias and gain; and the eyes' direction, which is also what goes to multiplayer (syncCloudEyeData). It also
/// shows the role's hand-drawn expressions: nodes of the model named by ShouhuiExp.GetExpPathInModel.
/// </summary>
public class VirtualArchorHandler : MonoBehaviour
{
    // Hair swing (ModelParam hair_1, hair_2).
    public float shape;
    public float velocity;

    // Mouth shape (ModelParam mouth_1 .. mouth_4).
    public float xiaozui;
    public float dazui;
    public float jawopen = 0.9f;
    public float degree;
    public float tgmoxingzhi;
    public float moxingzhi;

    // Head turn per side.
    public float yaw_zuocelian;
    public float yaw_youcelian;
    public float roll_zuowaitou;
    public float roll_youwaitou;
    public float pitch_ditou;
    public float picch_yangtou;

    // Share of the turn each body part takes.
    public float hipFlex = 1f;
    public float spineFlex = 1f;
    public float chestFlex;
    public float neckFlex;
    public float headFlex = 1f;

    public float jawYMax = 0.9f;
    public float jawXBias;
    public float jawYBias = 0.1f;
    public float jawXGain = 1.2f;
    public float jawYGain = 1.2f;

    public float browBiasLeft;
    public float browBiasRight;
    public float browGain = 2f;

    public bool isFbRole;
    public bool isFbMale;

    public Color outlineColor;
    public float outlineWidth;
    public Color mouthColor;
    public string mouthType;
    public Color yachiColor;
    public string yachiType;
    public float yachiSize;
    public float zuiOutlineWidth;
    public Color zuiOutlineColor;

    /// <summary>
    /// The face material, when the model has one.
    /// </summary>
    public Material lian_mat;

    /// <summary>
    /// Eye direction of the last frame: x (-1 left .. 1 right), y (-1 down .. 1 up).
    /// </summary>
    public float[] syncCloudEyeData = new float[2];

    /// <summary>
    /// Results of the last frame, for the model's layers: mouth openness and width, left and right brow height.
    /// </summary>
    [HideInInspector]
    public float mouthOpen, mouthWidth, browLeft, browRight;

    private readonly Dictionary<string, Transform> bones = new Dictionary<string, Transform>();
    private ShouhuiExp curExp;
    private Coroutine expCoroutine;

    void Start()
    {
        foreach (Transform t in GetComponentsInChildren<Transform>(true))
        {
            if (!bones.ContainsKey(t.name))
            {
                bones.Add(t.name, t);
            }
        }
    }

    void LateUpdate()
    {
        PelsaNiaHandler handler = PelsaNiaHandler.GetInstance();
        if (handler == null || handler.CurFace == null)
        {
            return;
        }
        float[] e = handler.CurFace.expressions;
        if (e == null || e.Length < 52)
        {
            return;
        }

        // Mouth (ARKit: 24 jawOpen, 26 mouthClose, 43/44 smile, 45/46 stretch, 37 pucker).
        float open = Mathf.Clamp01((e[24] - e[26] - jawYBias) * jawYGain);
        mouthOpen = Mathf.Min(open, jawYMax) * (1 + dazui - xiaozui);
        mouthWidth = Mathf.Clamp((e[43] + e[44] + e[45] + e[46]) * 0.5f * jawXGain + jawXBias - e[37], -1, 1);

        // Brows (0/1 browDown, 2 browInnerUp, 3/4 browOuterUp).
        browLeft = Mathf.Clamp((e[3] + e[2] * 0.5f - e[0] - browBiasLeft) * browGain, -1, 1);
        browRight = Mathf.Clamp((e[4] + e[2] * 0.5f - e[1] - browBiasRight) * browGain, -1, 1);

        // Eyes (10/11 lookDown, 12/13 lookIn, 14/15 lookOut, 16/17 lookUp).
        syncCloudEyeData[0] = Mathf.Clamp((e[14] - e[12] + e[13] - e[15]) * 0.5f, -1, 1);
        syncCloudEyeData[1] = Mathf.Clamp((e[16] + e[17] - e[10] - e[11]) * 0.5f, -1, 1);

        // Head turn from the extended values (radians), each side with its own scale.
        PelsaNiaHandler.KsExtendData ext = handler.CurExtendData;
        if (ext == null || ext.extend_exps == null || ext.extend_exps.Length < 3)
        {
            return;
        }
        float yaw = ext.extend_exps[0] * Mathf.Rad2Deg;
        float pitch = ext.extend_exps[1] * Mathf.Rad2Deg;
        float roll = ext.extend_exps[2] * Mathf.Rad2Deg;
        yaw *= yaw > 0 ? 1 + yaw_youcelian : 1 + yaw_zuocelian;
        roll *= roll > 0 ? 1 + roll_youwaitou : 1 + roll_zuowaitou;
        pitch *= pitch > 0 ? 1 + picch_yangtou : 1 + pitch_ditou;
        float total = hipFlex + spineFlex + chestFlex + neckFlex + headFlex;
        if (total <= 0)
        {
            return;
        }
        Turn("Hips", hipFlex / total, yaw, pitch, roll);
        Turn("Spine", spineFlex / total, yaw, pitch, roll);
        Turn("Chest", chestFlex / total, yaw, pitch, roll);
        Turn("Neck", neckFlex / total, yaw, pitch, roll);
        Turn("Head", headFlex / total, yaw, pitch, roll);
    }

    private void Turn(string bone, float share, float yaw, float pitch, float roll)
    {
        if (share > 0 && bones.TryGetValue(bone, out Transform t) && t != null)
        {
            t.localRotation = Quaternion.Euler(pitch * share, -yaw * share, -roll * share);
        }
    }

    /// <summary>
    /// Shows a hand-drawn expression (its node, or its frames one after another for a dynamic one, looping as it
    /// says) and hides the one shown before; null hides it and gives the face back to tracking.
    /// </summary>
    public void PlayShouhuiExp(ShouhuiExp exp)
    {
        if (expCoroutine != null)
        {
            StopCoroutine(expCoroutine);
            expCoroutine = null;
        }
        if (curExp != null)
        {
            foreach (string path in Paths(curExp))
            {
                Show(path, false);
            }
        }
        curExp = exp;
        if (exp == null)
        {
            return;
        }
        if (exp.IsDynamic())
        {
            expCoroutine = StartCoroutine(PlayDynamic(exp));
        }
        else
        {
            Show(exp.GetExpPathInModel(), true);
        }
    }

    private IEnumerator PlayDynamic(ShouhuiExp exp)
    {
        List<string> frames = exp.GetDynamicExpPathInModel();
        int times = 0;
        while (exp.loop || times < exp.loopTimes)
        {
            for (int i = 0; i < frames.Count; i++)
            {
                Show(frames[i], true);
                yield return new WaitForSeconds(exp.delayTime);
                // The last frame stays up when the expression does not play again.
                if (i < frames.Count - 1 || exp.loop || times + 1 < exp.loopTimes)
                {
                    Show(frames[i], false);
                }
            }
            times++;
            if (exp.loopDelay > 0)
            {
                yield return new WaitForSeconds(exp.loopDelay);
            }
        }
        expCoroutine = null;
    }

    private static List<string> Paths(ShouhuiExp exp)
    {
        return exp.IsDynamic() ? exp.GetDynamicExpPathInModel() : new List<string> { exp.GetExpPathInModel() };
    }

    private void Show(string path, bool show)
    {
        Transform node = transform.Find(path);
        if (node == null && transform.parent != null)
        {
            node = transform.parent.Find(path);
        }
        if (node != null)
        {
            node.gameObject.SetActive(show);
        }
    }
}
