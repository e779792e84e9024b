/*
 * Names two particle modes: Gravity has value 0 and Radius has value 1.
 */
using UnityEngine;

public enum UIParticleMode {
    Gravity,
    Radius
}
