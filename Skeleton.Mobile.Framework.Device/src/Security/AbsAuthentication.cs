/*
 * Derives keys by hashing, with the platform SHA256, the current UTC time formatted as yyMMddhh
 * followed by a salt built from the method name plus an optional modifier or user id.
 */
using System;

namespace Skeleton.Mobile.Framework.Device.Security
{
    public abstract class AbsAuthentication
    {
        public abstract string SHA256(string text);

        protected string CreateAuthenticationHash(DateTime dateTime, string salt = "")
        {
            // hh is the 12-hour hour, so 14:30 and 02:30 UTC on the same day hash the same prefix.
            return SHA256($"{dateTime.ToUniversalTime().ToString("yyMMddhh")}{salt}");
        }

        public string GetKey(string methodName)
        {
            return CreateAuthenticationHash(DateTime.Now, methodName);
        }

        public string GetKey(string methodName, bool modifier)
        {
            // true appends 1, so GetKey("a", true) equals GetKey("a", 1).
            return GetKey($"{methodName}{(modifier ? 1 : 0)}");
        }

        public string GetKey(string methodName, int modifier)
        {
            return GetKey($"{methodName}{modifier}");
        }

        public string GetKey(string methodName, string userID)
        {
            return CreateAuthenticationHash(DateTime.Now, methodName + userID);
        }
    }
}
