/*
 * Shows a pooled floating label that rises and fades out. CreateAndAttachBonus takes a "TextFlyUp"
 * object from the pool, parents it, puts it last among its siblings so it draws over them, and
 * starts Animate. Animate places the container at its start position plus an offset and tweens a
 * value from 0 to 1 over animationTime, which moves the container along delta and lowers alpha
 * from 1 to 0. When the tween finishes the object goes back to the pool, and PoolAwake resets
 * text, icon, position and alpha before the next use.
 */
using UnityEngine;
using UnityEngine.UI;
using Alvedex;

public class UIFlyUp : MonoBehaviour, IObjectPoolable
{
    public Text textLabel;
    public Image icon;
    public RectTransform containerTransform;
    public CanvasGroup alphaCanvasGroup;

    public float animationTime;
    /// <summary>
    /// Total displacement reached at the end of the animation, added to the start position plus the
    /// initial offset.
    /// </summary>
    public Vector3 delta;

    private Vector3 m_initialOffset;

    private Vector3 m_startPosition;

    private void Awake()
    {
        // Captured once from the prefab's layout and used as the base position for every reuse, so
        // offsets never accumulate across pool cycles.
        m_startPosition = containerTransform.localPosition;
    }

    //
    // Pooling logic
    //

    public void PoolAwake()
    {
        Reset();
    }

    public void PoolStart()
    {
        
    }

    private void Reset()
    {
        // Cancels any tween still running on this object, so an earlier animation cannot keep
        // moving or releasing a reused instance.
        LeanTween.cancel(gameObject);

        //
        // Reset the label.
        //
        if (!!textLabel)
        {
            textLabel.text = string.Empty;
        }

        //
        // Reset the icon.
        //
        if (!!icon)
        {
            icon.sprite = null;
        }

        //
        // Reset the containerTransform position back to its initial
        //
        if (!!containerTransform)
        {
            containerTransform.localPosition = m_startPosition;
        }

        //
        // Reset the alpha.
        //
        if (!!alphaCanvasGroup)
        {
            alphaCanvasGroup.alpha = 1f;
        }

        m_initialOffset = Vector3.zero;
    }

    private void Animate(string textToDisplay, Color color, float delayTime = 0, Vector3 initialOffset = new Vector3(), Sprite sprite = null)
    {
        m_initialOffset = initialOffset;

        //
        // Setup the text.
        //
        if (!!textLabel)
        {
            textLabel.text = textToDisplay;
            textLabel.color = color;
        }

        //
        // Setup the icon.
        //
        if (!!icon)
        {
            icon.sprite = sprite;
            // The icon object is hidden when no sprite is given, leaving a text-only fly-up.
            icon.gameObject.SetActive(sprite != null);
        }

        if (!!containerTransform)
        {
            containerTransform.localPosition = m_startPosition + m_initialOffset;
        }

        LeanTween.value(gameObject, UpdateAnimation, 0f, 1f, animationTime)
            .setDelay(delayTime)
            .setOnComplete(OnAnimationFinished);
    }

    private void UpdateAnimation(float percent)
    {
        if (!!containerTransform)
        {
            // With delta (0, 100, 0) and percent 0.5, the container sits 50 units above start plus
            // offset.
            containerTransform.localPosition = m_startPosition + m_initialOffset + (percent * delta);
        }

        if (!!alphaCanvasGroup)
        {
            // Alpha falls linearly, for example 0.25 at percent 0.75 and 0 at the end.
            float lerpAlpha = 1f - (1f * percent);
            alphaCanvasGroup.alpha = lerpAlpha;
        }
    }

    private void OnAnimationFinished()
    {
        // Release
        ObjectPoolManager pool = MonoBehaviourSingleton<ObjectPoolManager>.instance;
        pool.Release(this.gameObject, 0f);
    }

    /// <summary>
    /// Make a copy of the bonus text and attach to the provided parent object.
    /// </summary>
    /// <returns>The attached fly-up.</returns>
    /// <param name="parent">Parent.</param>
    public static UIFlyUp CreateAndAttachBonus(string textToDisplay,
                                                GameObject parent,
                                                Color color,
                                                float delay = 0f,
                                                Vector3 initialOffset = new Vector3(),
                                                Sprite sprite = null)
    {
        ObjectPoolManager pool = MonoBehaviourSingleton<ObjectPoolManager>.instance;
        GameObject flyUpObj = pool.Get("TextFlyUp");
        UIUtil.AttachChild(parent, flyUpObj, false);

        // Move to the last sibling
        RectTransform flyUpTransform = (RectTransform)flyUpObj.transform;
        flyUpTransform.SetAsLastSibling();

        // Animate
        UIFlyUp flyUpScript = flyUpObj.GetComponent<UIFlyUp>();

        if (flyUpScript != null)
        {
            flyUpScript.Animate(textToDisplay, color, delay, initialOffset, sprite);
        }
        else
        {
            Debug.LogError("Missing TextFlyUp");
        }

        // When the component is missing, the error is logged and null is returned, but the pooled
        // object stays attached to the parent.
        return flyUpScript;
    }

} // class UIFlyUp
