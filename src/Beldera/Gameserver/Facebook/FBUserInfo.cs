/*
 * A serializable user record with id, name, email and a nested picture wrapper.
 */
using UnityEngine;

namespace Beldera.Gameserver.Facebook
{
    [System.Serializable]
    public class FBUserInfo
    {
        public string id;
        public string name;
        public string email;
        public FBPictureData picture;
    }
}
