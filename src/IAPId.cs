/*
 * Purchase pack ids 0–5; TOTAL equals six and bounds the range.
 */
using UnityEngine;

public enum IAPId
{
    PACK_1 = 0,
    PACK_2,
    PACK_3,
    PACK_4,
    PACK_5,
    PACK_6,
    TOTAL
}
