/*
 * Marker component with no members. Its presence makes the TMP text code set text as given,
 * untranslated.
 */
using UnityEngine;

public class DisableTranslate : MonoBehaviour
{
    
}
