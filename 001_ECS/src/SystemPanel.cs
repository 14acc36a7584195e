/*
 * A panel that adds nothing to BasePanel's behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

public class SystemPanel :BasePanel
{
}
