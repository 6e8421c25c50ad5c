/*
 * Declares a MissileController subclass that adds no members of its own.
 */
using UnityEngine;
using PeldeLix.Tools.Extensions;
using PeldeLix.Tools;

public class UFOBombMissileController : MissileController {
}
