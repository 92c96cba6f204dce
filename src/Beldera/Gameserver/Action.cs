/*
 * Generic delegate that takes five typed arguments and returns nothing.
 */
using UnityEngine;
using System;
using Beldera.Gameserver.Model;
using Facebook.Unity;
namespace Beldera.Gameserver{
	public delegate void Action<T1,T2,T3,T4,T5>(T1 p1,T2 p2,T3 p3,T4 p4,T5 p5);
}
