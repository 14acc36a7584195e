/*
 * Base task with no fields of its own, kept as a separate type.
 */
using System;
using UnityEngine;

[Serializable]
public class PackStationTaskInfo : BaseTaskInfo
{
         
}
