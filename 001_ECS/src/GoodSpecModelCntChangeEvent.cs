/*
 * Event with no data, sent after a save or delete; the selection view reloads its list when it
 * arrives.
 */
using UnityEngine;

public class GoodSpecModelCntChangeEvent
{
}
