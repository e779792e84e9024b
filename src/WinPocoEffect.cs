/*
 * Plays a win animation, loads the won monster's animation from an asset bundle partway through,
 * and fades in the monster's info panel when the sequence ends. The bundle URL is built from the
 * configured path, the monster id and the platform suffix.
 */
using UnityEngine;
using System.Collections;
using GAF.Core;
using System;

public class WinPocoEffect : MonoBehaviour
{

    public MonsterInfo pocoInfo;

    public GameObject pocoContainer;

    public GAFMovieClip winEffect;

    private String monsterId;

    public void Show(String monsterId)
    {
        gameObject.SetActive(true);
        pocoInfo.gameObject.SetActive(false);
        this.monsterId = monsterId;
        // Clears triggers from an earlier Show so repeated wins do not stack callbacks; the
        // animation restarts at frame 1, loads the monster at frame 11 and shows its info one
        // frame before the sequence ends.
        winEffect.removeAllTriggers();
        winEffect.gotoAndPlay(1);
        winEffect.addTrigger(onShowMonster, 11);
        winEffect.addTrigger(onEndWinEffect, winEffect.currentSequence.endFrame - 1);
    }

    private void onShowMonster(GAFInternal.Core.GAFBaseClip obj)
    {
        StartCoroutine(LoadMonster(pocoContainer,monsterId));
    }

    private void onEndWinEffect(GAFInternal.Core.GAFBaseClip obj)
    {
        pocoInfo.Show(Monster.GetMonsterInfo(monsterId), false, 1);
        pocoInfo.gameObject.SetActive(true);
        // Fades the info panel to full opacity over one second.
        TweenAlpha.Begin(pocoInfo.gameObject, 1f,1f);
    }

    private IEnumerator LoadMonster(GameObject monsterContainer, String monsterId)
    {
        GameObject gameObj = NGUITools.AddChild(monsterContainer);
        LoadGafFromBundle gafbundle = gameObj.AddComponent<LoadGafFromBundle>();
        gafbundle.url = GameConfig.api.assetBundlePath + monsterId + GameController.api.assetbundlePrefix;
        gafbundle.assetName = monsterId;
        yield return StartCoroutine(gafbundle.Load(18, "normal"));
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
