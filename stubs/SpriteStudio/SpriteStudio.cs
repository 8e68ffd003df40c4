// Stand-in for the SpriteStudio player library (Library_SpriteStudio, Script_SpriteStudio_Root,
// Script_SpriteStudio_ManagerDraw), a renderer that cannot be had here. Nothing is drawn: a root keeps
// its play state, logs where each play starts, counts plays on the stand-in clock and calls FunctionPlayEnd
// when the last play ends.
// (Script_SpriteStudio_ControlPrefab is the game's own, in src/.)
using UnityEngine;

namespace Library_SpriteStudio.Miscellaneousness
{
    public static class Asset
    {
        /// <summary>
        /// Puts a copy of the prefab under the parent. An existing instance is kept unless renewal is
        /// asked for, in which case it is replaced.
        /// </summary>
        public static GameObject PrefabInstantiateChild(GameObject gameObjectParent, GameObject prefab, GameObject instanceOld, bool flagRenew)
        {
            if (instanceOld != null)
            {
                if (!flagRenew) return instanceOld;
                Object.Destroy(instanceOld);
            }
            if (prefab == null) return null;
            GameObject instance = Object.Instantiate(prefab, gameObjectParent != null ? gameObjectParent.transform : null);
            instance.name = prefab.name;
            return instance;
        }
    }
}

// src/ names this namespace in a `using` line but calls nothing from it.
namespace Library_SpriteStudio.Serialize { internal static class NamespaceMarker { } }

/// <summary>Draw manager the roots hand their parts to; nothing to keep when nothing is drawn.</summary>
public class Script_SpriteStudio_ManagerDraw : MonoBehaviour { }

public class Script_SpriteStudio_Root : MonoBehaviour
{
    public enum PlayStyle { NO_CHANGE, NORMAL, PINGPONG }

    public delegate bool FunctionCallBackPlayEnd(Script_SpriteStudio_Root instanceRoot, GameObject objectControl);

    public Script_SpriteStudio_ManagerDraw InstanceManagerDraw;
    public GameObject InstanceGameObjectControl;
    /// <summary>Called once when the last play ends.</summary>
    public FunctionCallBackPlayEnd FunctionPlayEnd;

    /// <summary>Length of one play, in frames, and the animation's frame rate (the data would give these).</summary>
    public int CountFrame = 30;
    public int FramePerSecond = 60;

    public int IndexAnimation { get; private set; } = -1;
    public PlayStyle Style { get; private set; } = PlayStyle.NORMAL;
    public float RateSpeed { get; private set; } = 1f;
    /// <summary>Plays asked for (0 or less: loop without end) and plays finished so far.</summary>
    public int TimesPlay { get; private set; }
    public int CountPlayed { get; private set; }
    public bool IsPlaying { get; private set; }
    float elapsed;

    /// <summary>
    /// Starts animation <paramref name="indexAnimation"/> for <paramref name="timesPlay"/> plays from
    /// <paramref name="frameInitial"/>. A speed of 0 or a style of NO_CHANGE keeps the current one.
    /// The labels and offsets pick the play range; this stand-in plays the whole animation.
    /// </summary>
    public bool AnimationPlay(int indexAnimation, int timesPlay, int frameInitial, float rateSpeed, PlayStyle style,
        string labelStart, int frameOffsetStart, string labelEnd, int frameOffsetEnd)
    {
        if (indexAnimation < 0) return false;
        IndexAnimation = indexAnimation;
        TimesPlay = timesPlay;
        if (rateSpeed != 0f) RateSpeed = rateSpeed;
        if (style != PlayStyle.NO_CHANGE) Style = style;
        CountPlayed = 0;
        elapsed = System.Math.Clamp(frameInitial, 0, CountFrame) / (float)FramePerSecond;
        IsPlaying = true;
        Debug.Log($"[SpriteStudio] {(transform.parent != null ? transform.parent.name + "/" : "")}{name} plays at {transform.position}");
        return true;
    }

    void Update()
    {
        if (!IsPlaying) return;
        float length = CountFrame / (float)FramePerSecond;
        elapsed += Time.deltaTime * Mathf.Abs(RateSpeed);
        while (IsPlaying && elapsed >= length)
        {
            elapsed -= length;
            CountPlayed++;
            if (TimesPlay > 0 && CountPlayed >= TimesPlay)
            {
                IsPlaying = false;
                FunctionPlayEnd?.Invoke(this, InstanceGameObjectControl);
            }
        }
    }
}
