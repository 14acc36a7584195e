// Stand-in for HybridIK: while enabled, turns the joints from rootNode down to endNode each frame (cyclic coordinate
// descent) so that endNode reaches targetTransform; no constraints, stretch or animation blending.
using System.Collections.Generic;
using UnityEngine;

public class HybridInverseKinematicsNode : MonoBehaviour
{
    /// <summary>First joint of the chain.</summary>
    public Transform rootNode;

    /// <summary>Last node of the chain: the one brought to the target.</summary>
    public Transform endNode;

    public Transform targetTransform;

    public int iterations = 10;

    private readonly List<Transform> _joints = new List<Transform>();
    private readonly List<Quaternion> _zeroPose = new List<Quaternion>();

    /// <summary>Puts the joints back to the local rotations they had when the chain was first used.</summary>
    public void ResetToZeroPose()
    {
        if (!EnsureChain()) return;
        for (var i = 0; i < _joints.Count; i++) _joints[i].localRotation = _zeroPose[i];
    }

    private void LateUpdate()
    {
        if (targetTransform == null || !EnsureChain()) return;
        for (var iteration = 0; iteration < iterations; iteration++)
        {
            for (var i = _joints.Count - 1; i >= 0; i--)
            {
                var joint = _joints[i];
                var toEnd = endNode.position - joint.position;
                var toTarget = targetTransform.position - joint.position;
                joint.rotation = Quaternion.FromToRotation(toEnd, toTarget) * joint.rotation;
            }
            if ((endNode.position - targetTransform.position).sqrMagnitude < 1e-6f) break;
        }
    }

    // The joints are endNode's ancestors up to rootNode; their pose at this first call is the zero pose.
    private bool EnsureChain()
    {
        if (_joints.Count > 0) return true;
        if (rootNode == null || endNode == null) return false;
        for (var joint = endNode.parent; joint != null; joint = joint.parent)
        {
            _joints.Insert(0, joint);
            if (joint == rootNode) break;
        }
        foreach (var joint in _joints) _zeroPose.Add(joint.localRotation);
        return _joints.Count > 0;
    }
}
