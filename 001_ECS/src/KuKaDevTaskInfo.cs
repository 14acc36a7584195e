/*
 * Base task with a mode number and arrays of pickup and storage locations.
 */
using System;
using UnityEngine;

[Serializable]
public class KuKaDevTaskInfo : BaseTaskInfo
{
    public int Mode;
    public string[] pickupLocationArr;
    public string[] storageLocationArr;
}
