// Stand-ins for the outside packages the scripts use: TextMeshPro's text (TMPro), DOTween's
// Transform.DOMove with OnComplete (DG.Tweening), and the liquid asset (global namespace, as the
// scripts name it): a container's colour, its level and pouring, the catching container that mixes
// colours by amount, and the ghost body that reports impacts. Rendering and the ghost's own
// physics are not rebuilt.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        public string text = "";
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>Moves its target each frame and calls back at the end.</summary>
    public class Tweener : MonoBehaviour
    {
        internal Transform target;
        internal Vector3 from, to;
        internal float duration, elapsed;
        private TweenCallback onComplete;

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        private void Update()
        {
            elapsed += Time.deltaTime;
            float t = Mathf.Min(elapsed / duration, 1);
            if (target != null) target.position = from + (to - from) * t;
            if (t < 1) return;
            Destroy(gameObject);
            onComplete?.Invoke();
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Tweener tween = new GameObject("Tween").AddComponent<Tweener>();
            tween.target = target;
            tween.from = target.position;
            tween.to = endValue;
            tween.duration = duration;
            return tween;
        }
    }
}

/// <summary>The colour of the liquid in this container.</summary>
public class BottleSmash : MonoBehaviour
{
    public Color color;
}

/// <summary>Fill from 0 to 1. Tilted more than 90 degrees from upright, it pours onto the collider straight below.</summary>
public class LiquidVolumeAnimator : MonoBehaviour
{
    public const float PourRate = 0.5f;

    public float level;

    private void Update()
    {
        if (level <= 0 || (transform.rotation * Vector3.up).y >= 0) return;
        float amount = Mathf.Min(level, PourRate * Time.deltaTime);
        level -= amount;
        // What nothing catches is spilled.
        if (!Physics.Raycast(transform.position, Vector3.down, out RaycastHit hit, Mathf.Infinity, ~0)) return;
        LiquidAbsorption catcher = hit.transform.gameObject.GetComponentInChildren<LiquidAbsorption>();
        if (catcher == null) return;
        Transform container = transform;
        while (container.GetComponent<BottleSmash>() == null && container.parent != null) container = container.parent;
        catcher.Catch(container.GetComponent<BottleSmash>()?.color ?? default, amount);
    }
}

/// <summary>Catches what is poured into it, mixing the colours by amount.</summary>
public class LiquidAbsorption : MonoBehaviour
{
    public Color currentColor;

    internal void Catch(Color color, float amount)
    {
        LiquidVolumeAnimator liquid = GetComponent<LiquidVolumeAnimator>();
        currentColor = Color.Lerp(currentColor, color, amount / (liquid.level + amount));
        liquid.level = Mathf.Min(liquid.level + amount, 1);
    }
}

/// <summary>The ghost body; here it only reports what hit it.</summary>
public class GhostPhysics : MonoBehaviour
{
    public void SendCollision(Collision collision) => Debug.Log(name + " was hit by " + collision.gameObject.name);
}
