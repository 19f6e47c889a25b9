using System.Collections.Generic;

namespace RalviFen
{
    public class Session
    {
        public string Token, Login = "";
        public long Uid;
        /// <summary>
        /// Unix seconds; -1 is a permanent subscription.
        /// </summary>
        public long SubUntil;
        public bool SubActive;

        public void Update(Dictionary<string, object> user)
        {
            Login = Api.GetString(user, "login");
            Uid = Api.GetLong(user, "uid");
            SubUntil = Api.GetLong(user, "sub_until");
            object active;
            SubActive = user.TryGetValue("sub_active", out active) && true.Equals(active);
        }
    }
}
