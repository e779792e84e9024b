// Plain stand-in for iTween, for running the game's scripts headless. Written from the callers in src/, not
// recalled from the real library. Each call adds a tween component to the target; it waits "time" seconds of
// simulated time, sets the end value (position or rotation; a shake changes nothing), removes itself and sends
// "oncomplete" to "oncompletetarget" (or the target). A tween with a "looptype" runs until Stop(target).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInBack }

    enum Kind { MoveTo, RotateBy, RotateTo, ShakeScale }

    Kind kind;
    Hashtable args;
    float elapsed;

    /// <summary>A Hashtable from name, value pairs.</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.MoveTo, args);
    }

    public static void RotateBy(GameObject target, Hashtable args)
    {
        Launch(target, Kind.RotateBy, args);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, Kind.RotateTo, args);
    }

    public static void ShakeScale(GameObject target, Hashtable args)
    {
        Launch(target, Kind.ShakeScale, args);
    }

    /// <summary>Stops the target's tweens.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.enabled = false;
            Destroy(tween);
        }
    }

    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
    }

    void Update()
    {
        if (args.ContainsKey("looptype"))
            return;
        elapsed += Time.deltaTime;
        float duration = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        if (elapsed < duration)
            return;
        enabled = false;
        Destroy(this);
        ApplyEnd();
        string oncomplete = args["oncomplete"] as string;
        if (!string.IsNullOrEmpty(oncomplete))
        {
            GameObject receiver = args["oncompletetarget"] as GameObject;
            if (receiver == null)
                receiver = gameObject;
            receiver.SendMessage(oncomplete, null, SendMessageOptions.DontRequireReceiver);
        }
    }

    void ApplyEnd()
    {
        Transform t = transform;
        Vector3 angles = t.localEulerAngles;
        switch (kind)
        {
            case Kind.MoveTo:
                Vector3 position = (Vector3)args["position"];
                if (args.ContainsKey("islocal") && (bool)args["islocal"])
                    t.localPosition = position;
                else
                    t.position = position;
                break;
            case Kind.RotateBy:
                // Amounts are whole turns.
                t.localEulerAngles = new Vector3(angles.x + Get("x") * 360f, angles.y + Get("y") * 360f, angles.z + Get("z") * 360f);
                break;
            case Kind.RotateTo:
                t.localEulerAngles = new Vector3(Get("x", angles.x), Get("y", angles.y), Get("z", angles.z));
                break;
        }
    }

    float Get(string key, float otherwise = 0f)
    {
        return args.ContainsKey(key) ? Convert.ToSingle(args[key]) : otherwise;
    }
}
