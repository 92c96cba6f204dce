/*
 * Empty marker component whose transform is the target that used bonus points fly toward.
 */
using UnityEngine;

namespace Bonusator
{
    public class UsedBonusDestination : MonoBehaviour
    {

    }
}
