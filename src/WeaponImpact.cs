using UnityEngine;

/// <summary>
/// A per-shot weapon script, removed with the others when a pooled missile is reused.
/// </summary>
public class WeaponImpact : MonoBehaviour
{
}
