using System;

/// <summary>
/// Base of the device models whose values the views subscribe to.
/// </summary>
[Serializable]
public class SubscribeModel
{
}
