/*
 * Declares an InstanceManager for TrickLabel with no added members.
 */
using UnityEngine;

public class TrickLabelManager : InstanceManager<TrickLabel>
{
}
