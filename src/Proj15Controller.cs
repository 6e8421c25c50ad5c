/*
 * Declares a MissileController subclass that adds no members of its own.
 */
using PeldeLix.Tools.Extensions;
using UnityEngine;

public class Proj15Controller : MissileController {
}
