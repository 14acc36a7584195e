/*
 * An empty MonoBehaviour that adds no fields or behaviour to its GameObject.
 */
using RenderHeads.Media.AVProMovieCapture;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AttributeNameChild : MonoBehaviour
{
}
