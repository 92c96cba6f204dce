/*
 * How a new message is handled: wait, overwrite, or only when empty.
 */
using UnityEngine;



public enum MessagePriority { Wait, Overwrite, IfEmpty }
