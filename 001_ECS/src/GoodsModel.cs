/*
 * Plain data that pairs two goods records with their take-or-put models, a double-station flag and
 * three progress flags.
 */
using System;
using static ECS.AnimatorSystem;
using UnityEngine;

[Serializable]
public class GoodsModel
{
    public GoodsInfo GoodsInfoA;
    public GoodsInfo GoodsInfoB;
    public TakeOrPutModel TakeOrPutModelA;
    public TakeOrPutModel TakeOrPutModelB;
    public bool IsDoubleStation;
    public bool IsReady;
    public bool IsDoing;
    public bool IsDone;
}
