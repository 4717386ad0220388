using System;

namespace Login
{
    /// <summary>
    /// The logged-in account as the login screens fill it from the portal's reply.
    /// </summary>
    [Serializable]
    public class User
    {
        public string id;
        public string name;
        public string avatar;
        public string account;
        public string token;
        public string stToken;
        public string stSecurity;
        public string loginTime;
        public string loginType;
        public int version;
    }
}
