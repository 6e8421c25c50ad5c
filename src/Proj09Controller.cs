/*
 * Declares a MissileController subclass that adds no members of its own.
 */
using UnityEngine;
using PeldeLix.Tools.Extensions;

public class Proj09Controller : MissileController {
}
