/*
 * A serializable picture record holding an image url and a silhouette flag.
 */
using UnityEngine;

namespace Beldera.Gameserver.Facebook
{
    [System.Serializable]
    public class FBPicture
    {
        public bool is_silhouette;
        public string url;
    }
}
