/*
 * A serializable wrapper that nests one FBPicture under a field named data.
 */
using UnityEngine;

namespace Beldera.Gameserver.Facebook
{
    [System.Serializable]
    public class FBPictureData
    {
        [SerializeField] public FBPicture data;
    }
}
