using PelsaNia;

/// <summary>
/// Packs the capture's results into the messages sent to the other players.
/// </summary>
public static class KsProtoTool
{
    /// <summary>
    /// Track id, head angles, every expression value, and the head rotation as x, y, z, w.
    /// </summary>
    public static FaceProto KsFaceInfo2FacePb(KsFaceInfo info)
    {
        FaceProto face = new FaceProto
        {
            TrackId = info.track_id,
            Pitch = info.pitch,
            Yaw = info.yaw,
            Roll = info.roll,
        };
        face.Expressions.Add(info.expressions);
        face.HeadRot.Add(info.head_rot.x);
        face.HeadRot.Add(info.head_rot.y);
        face.HeadRot.Add(info.head_rot.z);
        face.HeadRot.Add(info.head_rot.w);
        return face;
    }
}
