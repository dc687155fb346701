/*
 * Character ids 0–7, with NONE as -1 and COUNT as 8.
 */
using UnityEngine;

public enum Characters
{
	NONE = -1,
	ARI = 0,
	CLAWDEEN = 1,
	CLEO = 2,
	DRACULAURA = 3,
	FRANKIE = 4,
	LAGOONA = 5,
	SILVI = 6,
	TWYLA = 7,
	COUNT = 8
};
