/*
 * Names the particle simulation space: Local is 0 and World is 1.
 */
using UnityEngine;

public enum UIParticleSimulationSpace {
    Local,
    World
}
