/*
 * Empty subclass of MissileController, inheriting all its behaviour unchanged.
 */
using PeldeLix.Tools;
using PeldeLix.Tools.Particles;
using UnityEngine;

public class Proj04ControllerShrapnel : MissileController {
}
