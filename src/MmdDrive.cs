/*
 * Turns per-frame face and head tracking values read from PelsaNia.PelsaNiaHandler into MMD model
 * deformation: vertex offsets from selected morphs, and local rotations for a few named bones.
 * Init must run first, because it fills morphMotions by matching morph names.
 * CalculateMorphVertexOffset then walks that map, clamps each tracked expression weight and adds
 * morph offsets into the caller's array. GetBonePoseImage rebuilds _boneMap from the head rotation
 * and eye-related expressions on every call and returns that same dictionary, so its contents
 * change on the next call.
 */
using System.Collections.Generic;
using LibMMD.Model;
using UnityEngine;
using System;
using System.Linq;

public class MmdDrive : MonoBehaviour
{
    /// <summary>
    /// Maps a morph index in model.Morphs to an index into the tracked expressions array; each
    /// expression index appears at most once.
    /// </summary>
    Dictionary<int, int> morphMotions = new Dictionary<int, int>();
    /// <summary>
    /// Maps a bone index in model.Bones to a rotation; UpdateBones rebuilds it and GetBonePoseImage
    /// returns it as-is.
    /// </summary>
    Dictionary<int, Quaternion> _boneMap = new Dictionary<int, Quaternion>();

    public void CalculateMorphVertexOffset(MmdModel model, Vector3[] output)
    {
        // output is indexed by the vertex indices in VertexMorph data, so it must match the
        // model's vertex count exactly.
        if (output.Length != model.Vertices.Length)
        {
            throw new ArgumentException("model vertex count not equals to output array length");
        }
        //清零
        Array.Clear(output, 0, output.Length);
        PelsaNia.KsFaceInfo curFace = PelsaNia.PelsaNiaHandler.GetInstance().CurFace;
        // If morphMotions is empty, because Init was not called or no morph names matched, output
        // stays all zero.
        foreach (KeyValuePair<int, int> morphMotion in morphMotions)
        {
            // Weights are clamped to 0..1, so a tracked 1.3 becomes 1, and -0.2 becomes 0, which
            // UpdateVertexOffsetByMorph then skips.
            float curRate = Mathf.Max(0, Mathf.Min(curFace.expressions[morphMotion.Value], 1.0f));
            UpdateVertexOffsetByMorph(model, morphMotion.Key, curRate, output);
        }
    }

    public void Init(MmdModel model)
    {
        InitMorphMotions(model);

    }

    public void UpdateBones(MmdModel model)
    {
        // Only the first three entries are read; they are treated as radians and converted to
        // degrees below.
        float[] pos_rot = PelsaNia.PelsaNiaHandler.GetInstance().CurExtendData.extend_exps;

        PelsaNia.KsFaceInfo face = PelsaNia.PelsaNiaHandler.GetInstance().CurFace;

        float xFactor = 0.5f;
        float yawFactor = 0.7f;
        float minCameraDepth1 = 0f;
        float maxCameraDepth1 = 10f;


        PelsaNia.KsBodyInfo body = PelsaNia.PelsaNiaHandler.GetInstance().CurBody;

        // Cleared first so bones not matched this call leave no stale entry; Add cannot collide
        // because each bone index i is visited once.
        _boneMap.Clear();
        for (int i = 0; i < model.Bones.Length; i++)
        {
            string boneName = model.Bones[i].Name;
            if (boneName.Equals("首"))
            {
                // Euler x comes from entry 1, y from negated entry 0 and z from negated entry 2,
                // each halved; an entry 1 of 0.2 rad gives about 0.2*57.3*0.5 = 5.7 degrees about
                // x.
                _boneMap.Add(i, Quaternion.Euler(pos_rot[1] * Mathf.Rad2Deg * xFactor, -pos_rot[0] * Mathf.Rad2Deg * xFactor, -pos_rot[2] * Mathf.Rad2Deg * xFactor));
            }
            else if (boneName.Equals("頭"))
            {
                _boneMap.Add(i, Quaternion.Euler(pos_rot[1] * Mathf.Rad2Deg * xFactor, -pos_rot[0] * Mathf.Rad2Deg * xFactor, -pos_rot[2] * Mathf.Rad2Deg * xFactor));
            }
            else if (boneName.StartsWith("上半身"))
            {
                // StartsWith gives every bone whose name begins with this prefix the same weaker
                // rotation: x and y are scaled by 0.42 and z by 0.14.
                _boneMap.Add(i, Quaternion.Euler(pos_rot[1] * Mathf.Rad2Deg * 0.6f * yawFactor, -pos_rot[0] * Mathf.Rad2Deg * 0.6f * yawFactor, -pos_rot[2] * Mathf.Rad2Deg * 0.2f * yawFactor));
            }
            else if (boneName.Equals("右目"))
            {
                // Differences of expression pairs, scaled by 5 (half of the 0..10 range), give
                // degrees; entries 10 and 11 at 0.4 with 16 and 17 at 0 give 0.8*5 = 4 degrees.
                float peekUpDown = (face.expressions[10] + face.expressions[11]
                - (face.expressions[16] + face.expressions[17])) * 0.5f * (maxCameraDepth1 - minCameraDepth1);

                float peekLeftRight = (face.expressions[15] + face.expressions[12]
                - (face.expressions[14] + face.expressions[13])) * 0.5f * (maxCameraDepth1 - minCameraDepth1);

                _boneMap.Add(i, Quaternion.Euler(peekUpDown, peekLeftRight, 0));
            }
            else if (boneName.Equals("左目"))
            {
                // Uses the same formula as the other eye, so both eyes always get identical
                // rotations.
                float peekUpDown = (face.expressions[10] + face.expressions[11]
                - (face.expressions[16] + face.expressions[17])) * 0.5f * (maxCameraDepth1 - minCameraDepth1);

                float peekLeftRight = (face.expressions[15] + face.expressions[12]
                - (face.expressions[14] + face.expressions[13])) * 0.5f * (maxCameraDepth1 - minCameraDepth1);

                _boneMap.Add(i, Quaternion.Euler(peekUpDown, peekLeftRight, 0));
            }
        }
    }

    public void InitMorphMotions(MmdModel model)
    {
        // Clearing lets Init be called again for another model without keeping old indices.
        morphMotions.Clear();
        for (int i = 0; i < model.Morphs.Length; i++)
        {
            string morphName = model.Morphs[i].Name;
            int goodIndex = -1;
            int angryIndex = -1;
            if (morphName.Equals("ウィンク") || morphName.Equals("ウィンク２"))
            {
                goodIndex = 8;
            }
            else if (morphName.Equals("ウィンク右") || morphName.Equals("ウィンク２右"))
            {
                goodIndex = 9;
            }
            else if (morphName.Equals("あ"))
            {
                goodIndex = 24;
            }
            else if (morphName.Equals("お"))
            {
                goodIndex = 31;
            }
            else if (morphName.Equals("困る"))
            {
                goodIndex = 2;
            }
            else if (morphName.Equals("真面目"))
            {
                goodIndex = 0;
                angryIndex = 1;
            }
            // Only indices above zero are recorded, and an expression already claimed keeps its
            // first morph; if both wink names exist, only the one earlier in model.Morphs gets
            // expression 8.
            if (goodIndex > 0 && !morphMotions.Values.Contains(goodIndex))
            {
                morphMotions.Add(i, goodIndex);
            }
            if (angryIndex > 0 && !morphMotions.Values.Contains(angryIndex))
            {
                morphMotions.Add(i, angryIndex);
            }
        }
    }

    private void UpdateVertexOffsetByMorph(MmdModel model, int index, float rate, Vector3[] output)
    {
        // Rates below 1e-7 do nothing, which also stops recursion into group children that end up
        // with zero weight.
        if (rate < 1e-07f)
        {
            return;
        }
        Morph morph = model.Morphs[index];
        Morph.MorphType morphType = morph.Type;
        switch (morphType)
        {
            case Morph.MorphType.MorphTypeGroup:
                foreach (Morph.GroupMorph morphData in morph.MorphDatas)
                {
                    // Group rates multiply down the recursion, so a group at 0.5 with a child rate
                    // of 0.8 applies the child at 0.4.
                    UpdateVertexOffsetByMorph(model, morphData.MorphIndex, morphData.MorphRate * rate, output);
                }
                break;
            case Morph.MorphType.MorphTypeVertex:
                foreach (Morph.VertexMorph morphData in morph.MorphDatas)
                {
                    // Offsets are added rather than assigned, so several morphs touching one
                    // vertex sum together; other morph types fall through and change nothing.
                    output[morphData.VertexIndex] += morphData.Offset * rate;
                }
                break;
        }
    }

    public Dictionary<int, Quaternion> GetBonePoseImage(MmdModel model)
    {
        // Returns the field itself, so a caller that keeps the dictionary sees it cleared and
        // refilled on the next call.
        UpdateBones(model);
        return _boneMap;
    }
}
