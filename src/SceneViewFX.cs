/*
 * Holds no behaviour; it only requires a Camera and runs in edit mode.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode()]
public class SceneViewFX : MonoBehaviour {}
