// Stands in for the small Asset Store packages the scripts call: TextMesh Pro texts (TMPro), TextFx's text
// animation (TextFx), Nice Vibrations' haptics (MoreMountains.NiceVibrations, counted), PolyPerfect's
// PlaySound (plays its AudioSource), Easy Touch's ETCJoystick (moves its target by the axis times tmSpeed)
// and ScrollRectCenter (the content child nearest the view's centre).
using System;
using System.Linq;
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text = "";
    }

    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
        public Color color = Color.white;
    }
}

namespace TextFx
{
    public class TextFxAnimationManager
    {
        public void PlayAnimation(int animationIndex = 0, float delay = 0) { }
    }

    public class TextFxUGUI : MonoBehaviour
    {
        [NonSerialized] TextFxAnimationManager manager;
        public TextFxAnimationManager AnimationManager => manager ??= new TextFxAnimationManager();
    }
}

namespace MoreMountains.NiceVibrations
{
    public enum HapticTypes { SoftImpact }

    public static class MMVibrationManager
    {
        public static int hapticCount;
        public static void Haptic(HapticTypes type, bool defaultToRegularVibrate = false, bool alsoRumble = false, MonoBehaviour coroutineSupport = null) => hapticCount++;
    }
}

namespace PolyPerfect
{
    public class PlaySound : MonoBehaviour
    {
        public void Attacking() => GetComponent<AudioSource>().Play();
    }
}

/// <summary>Easy Touch's joystick: each frame its target moves by the axis the player holds times tmSpeed.</summary>
public class ETCJoystick : MonoBehaviour
{
    public float tmSpeed;
    public Transform target;
    public Vector2 axis;

    void Update()
    {
        if (target != null) target.position += new Vector3(axis.x, 0, axis.y) * tmSpeed * Time.deltaTime;
    }
}

/// <summary>A horizontal picker: items sit itemWidth apart from the content's x; the one nearest viewCentreX is chosen.</summary>
public class ScrollRectCenter : MonoBehaviour
{
    public RectTransform content;
    public float itemWidth = 280f;
    public float viewCentreX = 141.58f;

    public GameObject CurCenterChildItem => Enumerable.Range(0, content.childCount)
        .Select(i => content.GetChild(i)).Where(c => c.gameObject.activeSelf)
        .Select((c, i) => (c, d: Math.Abs(content.anchoredPosition.x + i * itemWidth - viewCentreX)))
        .OrderBy(x => x.d).Select(x => x.c.gameObject).FirstOrDefault();
}
