/*
 * An empty serializable component that adds no fields or behaviour to its object.
 */
using UnityEngine;

[System.Serializable]
public class MazeDynamic : MonoBehaviour
{
}
