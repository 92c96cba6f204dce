/*
 * Wraps a serializable list of FBUserInfo entries under a field named data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Beldera.Gameserver.Facebook
{
    [System.Serializable]
    public class FBFriends
    {
        [SerializeField] public List<FBUserInfo> data;
    }
}
