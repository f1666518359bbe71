/*
 * A camera component, also run in edit mode, with no behaviour.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
class ExGlobalFog : MonoBehaviour
{

}
