/*
 * Makeup sticker that also carries the name of a bone.
 */
using UnityEngine;

public class HandRing : MakeUpSticker
{
	public string BoneName { get; set; }
}
