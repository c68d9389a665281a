/*
 * A confirm dialog with an Uncle Sam pose beside the message. Populate fills in the base options
 * and the pose. Start grows the message container from scale 0 to 1 on a tween, and OnDestroy
 * cancels that tween.
 */
using Alvedex;
using UnityEngine;
using UnityEngine.UI;

public class FancyConfirmDialog : ConfirmDialog
{
    [SerializeField]
    private UncleSamPanel uncleSam;
    [SerializeField]
    private GameObject messageContainer;

    /// <summary>
    /// Keeps the chosen pose available after Populate. It is hidden from the Inspector because
    /// Populate sets it.
    /// </summary>
    [HideInInspector]
    public UncleSamState state;

    // ================================================================================
    // EVENTS
    // ================================================================================

    protected override void Start()
    {
        base.Start();

        // The animation starts in Start rather than Populate, so it plays once when the dialog
        // first runs, no matter when it is populated.
        UpdateContainerScale(0f);
        LeanTween.value(gameObject, UpdateContainerScale, 0f, 1.0f, TWEEN_TIME).setEase(LeanTweenType.easeOutExpo).setUseEstimatedTime(true);
    }

    private void OnDestroy()
    {
        LeanTween.cancel(gameObject);
    }

    // ================================================================================
    // UI
    // ================================================================================

    public void Populate(Options options, UncleSamState state = UncleSamState.Neutral_Idle)
    {
        // Base options are applied first. The pose defaults to Neutral_Idle when none is given.
        base.Populate(options);

        this.state = state;

        if (uncleSam)
        {
            uncleSam.ShowUncleSam(state);
        }
    }

    private void UpdateContainerScale(float scale)
    {
        if (messageContainer)
        {
            RectTransform rect = messageContainer.GetComponent<RectTransform>();
            rect.localScale = new Vector3(scale, scale, scale);
        }
    }
}
