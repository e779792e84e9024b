/*
 * Mutable set of six battle stats, all zero at construction; SetIndex copies every field from
 * another instance, so the two stay separate objects after the copy.
 */
using UnityEngine;

public class PlayingIndex
{
	
	public int blood;
	public int attack;
	public int magicAmor;//magic amor
	public int physicAmor;//physic amor
	public int angry;
	public int magic;//magic
	public PlayingIndex ()
	{
		ResetIndex ();
	}

	public void SetIndex (PlayingIndex curPlayingIndex)
	{
		this.blood = curPlayingIndex.blood;
		this.attack = curPlayingIndex.attack;
		this.magicAmor = curPlayingIndex.magicAmor;
		this.physicAmor = curPlayingIndex.physicAmor;
		this.angry = curPlayingIndex.angry;
		this.magic = curPlayingIndex.magic;
	}

	public void ResetIndex ()
	{
		this.blood = this.attack = this.magicAmor = this.angry = this.magic = this.physicAmor = 0;
	}
}
