/*
 * Exposes three action numbers for hero animations as inspector-editable fields with preset
 * defaults.
 */
using UnityEngine;

public class HeroAnimationConfig : MonoBehaviour
{
	public uint beatAction = 59;
	public uint hugeBeatAction = 139;
	public uint specialSkillAction = 185;
}
