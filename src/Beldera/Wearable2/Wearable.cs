/*
 * Layer blending modes, plus a bit-flag Category where All is zero and so has no bits set.
 */
using System;
namespace Beldera.Wearable2{
	public enum LayerMode{Overwrite,Add}
	[Flags]
	public enum Category{All=0,SmallHair=1,BigHair=2,Cap=4,Helmet=8}
}
