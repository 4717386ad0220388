namespace MultPlayer
{
    /// <summary>
    /// The view's side of a multiplayer room. Only its quit step is in the build so far: the room it leaves, the
    /// push link and the co-streamers' calls by name (EditRemotePlayer, SetPlaybackDevice, ...) come with the
    /// multiplayer rooms (KLink, MultPlayerHelper); until then no room is joined, so there is nothing to leave.
    /// </summary>
    public class MultPlayerManager
    {
        private static MultPlayerManager instance;

        public static MultPlayerManager GetInstance()
        {
            if (instance == null)
            {
                instance = new MultPlayerManager();
            }
            return instance;
        }

        public void OnAppQuit()
        {
        }
    }
}
