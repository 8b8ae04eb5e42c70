// Stand-in for the LeanTween tweening plugin: the tween calls the scripts make, run every frame by a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeanTween
{
    private static LeanTweenRunner runner;
    private static int lastId;

    // The runner is made on first use and made again when the world it lived in has ended.
    private static List<LTDescr> Tweens
    {
        get
        {
            if (runner == null)
            {
                GameObject go = new GameObject("~LeanTween");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<LeanTweenRunner>();
            }
            return runner.tweens;
        }
    }

    private static LTDescr Add(GameObject target, float time, Func<Action<float>> begin)
    {
        LTDescr d = new LTDescr(++lastId, target, time, begin);
        // This stub keeps every tween in a growing list with no limit, unlike LeanTween, which
        // holds a fixed number of tween slots set when it initialises.
        Tweens.Add(d);
        return d;
    }

    // Exact at k == 1, so a finished tween lands on its end value.
    private static float L(float a, float b, float k)
    {
        return k == 1f ? b : a + (b - a) * k;
    }

    private static Vector3 L(Vector3 a, Vector3 b, float k)
    {
        return new Vector3(L(a.x, b.x, k), L(a.y, b.y, k), L(a.z, b.z, k));
    }

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => { Vector3 from = t.position; return k => t.position = L(from, to, k); });
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => { Vector3 from = t.localPosition; return k => t.localPosition = L(from, to, k); });
    }

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () =>
        {
            float from = t.localPosition.y;
            return k => t.localPosition = new Vector3(t.localPosition.x, L(from, to, k), t.localPosition.z);
        });
    }

    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => { Vector3 from = t.eulerAngles; return k => t.eulerAngles = L(from, to, k); });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        return Add(gameObject, time, () => { Vector3 from = t.localScale; return k => t.localScale = L(from, to, k); });
    }

    public static LTDescr value(float from, float to, float time)
    {
        LTDescr d = null;
        d = Add(null, time, () => k => { if (d.onUpdate != null) d.onUpdate(L(from, to, k)); });
        return d;
    }

    public static LTDescr value(GameObject gameObject, Action<Color> callback, Color from, Color to, float time)
    {
        return Add(gameObject, time, () => k => callback(new Color(L(from.r, to.r, k), L(from.g, to.g, k), L(from.b, to.b, k), L(from.a, to.a, k))));
    }

    public static bool isTweening(int id)
    {
        return Tweens.Exists(d => d.id == id);
    }

    public static void cancel(int id)
    {
        Tweens.RemoveAll(d => d.id == id);
    }
}

// The hidden runner: advances every tween by the scaled frame time, so timeScale 0 halts them.
internal class LeanTweenRunner : MonoBehaviour
{
    internal List<LTDescr> tweens = new List<LTDescr>();

    void Update()
    {
        foreach (LTDescr d in tweens.ToArray())
        {
            if (!tweens.Contains(d))
            {
                continue;
            }
            // A tween whose target object was destroyed is dropped.
            if (!ReferenceEquals(d.target, null) && d.target == null)
            {
                tweens.Remove(d);
            }
            else if (d.Step(Time.deltaTime))
            {
                tweens.Remove(d);
                if (d.onComplete != null)
                {
                    d.onComplete();
                }
            }
        }
    }
}
