namespace AppMain
{
    /// <summary>
    /// Plays a gift's expression or motion on the role on show. The gift panels call it by class name through
    /// FunCall to preview a choice; GiftManager calls it when the gift arrives.
    /// </summary>
    public static class GiftReleHandler
    {
        /// <summary>
        /// mediaType is a HotKeyType name and mediaId the id its player takes. Motions play once; force cuts off
        /// one that is still playing (a preview does, a gift does not). An empty id plays nothing.
        /// </summary>
        public static void PlayMedia(string mediaId, string mediaType, bool force)
        {
            if (string.IsNullOrEmpty(mediaId))
            {
                return;
            }
            if (mediaType == HotKeyType.Action.ToString())
            {
                ActionManager.PlayAction3DOnce(mediaId, force);
            }
            else if (mediaType == HotKeyType.L2dAction.ToString())
            {
                ActionManager.PlayL2dSpeActionOnce(int.Parse(mediaId), force);
            }
            else if (mediaType == HotKeyType.Expression.ToString())
            {
                ExpressionManager.GetInstance().playExpAll(mediaId);
            }
            else if (mediaType == HotKeyType.ShouhuiExp.ToString())
            {
                ExpressionManager.GetInstance().PlayShouhuiExp(mediaId);
            }
            else if (mediaType == HotKeyType.L2dSpecialExp.ToString())
            {
                RoleExpManager.PlayL2dSpeExp(int.Parse(mediaId));
            }
        }
    }
}
