using System.Collections;
using UnityEngine;
using Alvedex;

// toolTip alignment.
public enum ToolTipAlignment {
    Up,
    Right,
    Bottom,
    Left,
}

/// <summary>
/// ToolTipManager is a singleton that manages the tooltip window.
/// </summary>
public class ToolTipManager : MonoBehaviourSingleton<ToolTipManager> {
    //
    // const
    //
    
    // padding.
    private const float PADDING = 25.0f;

    //
    // public
    //
    
    // game objects.
    public GameObject toolTipPanel;
    
    /// <summary>
    /// Instantiated in Awake rather than Start so the window exists before any other Start can call
    /// ShowToolTip.
    /// </summary>
    public GameObject toolTipWindowPrefab;
    
    //
    // private
    //
    
    // the instantiated tooltip window.
    private ToolTipWindow m_toolTipWindow;
    
    // checks if the tooltip is hiding.
    private bool m_isHiding;
    
    //
    // mono behaviour
    //
    void Awake() {
        if (toolTipPanel == null) {
            Debug.LogError("tooltip panel is null.");
        }
        
        if (toolTipWindowPrefab == null) {
            Debug.LogError("tooltip window prefab is null.");
            return;
        }

        var toolTipWindowGo = Instantiate(toolTipWindowPrefab);
        
        m_toolTipWindow = toolTipWindowGo.GetComponent<ToolTipWindow>();
        if (m_toolTipWindow == null) {
            Debug.LogError("tooltip window game object does not have a ToolTipWindow component.");
            return;
        }
        
        UIUtil.AttachChild(toolTipPanel, toolTipWindowGo);        
    }
    
    void Start() {
        if (toolTipPanel != null) {
            toolTipPanel.SetActive(false);
        }
    }
    
    void Update() {
        // On mobile any tap hides the tooltip; m_isHiding prevents repeated Hide calls while the
        // hide is already running.
        if (!m_isHiding && UIManager.instance.uiType == UIType.Mobile) {
            if (Input.GetMouseButtonDown(0)) {
                // hide the tooltip.
                HideToolTip();
            }
        }
    }
    
    //
    // public
    //
    
    // tooltips.
    public void ShowToolTip(GameObject sourceGO, string tooltip, ToolTipAlignment alignment) {
        // hide any other tooltip that is active.
        // InternalShowToolTip is this manager's only coroutine.
        StopAllCoroutines();
        StartCoroutine(InternalShowToolTip(sourceGO, tooltip, alignment));
    }
    
    private IEnumerator InternalShowToolTip(GameObject sourceGO, string tooltip, ToolTipAlignment alignment) {
        if (sourceGO == null) {
            Debug.LogError("source GameObject is null.");
            yield break;
        }
        
        if (string.IsNullOrEmpty(tooltip)) {
            Debug.LogError("tooltip is empty or null.");
            yield break;
        }

        if (m_toolTipWindow == null) {
            Debug.LogError("tooltip window is null.");
            yield break;
        }
        
        if (toolTipPanel != null) {
            toolTipPanel.SetActive(true);
        }

        // set the current tooltip text.
        m_toolTipWindow.Reset();
        m_toolTipWindow.SetToolTipText(tooltip);
        
        // attach the tooltip to the source GO to calculate the local offset correctly.
        var tooltipRT = m_toolTipWindow.gameObject.GetComponent<RectTransform>();
        // Parenting to the source with a zero local position centres the tooltip on the source
        // before offsets are added.
        tooltipRT.SetParent(sourceGO.transform);
        tooltipRT.localPosition = Vector3.zero;

        // wait for end of frame so that the rect calculations are accurate.
        yield return new WaitForEndOfFrame();

        // calculate the tooltip offset.
        float sourceWidth = 0.0f;
        float sourceHeight = 0.0f;
        
        var sourceRT = sourceGO.GetComponent<RectTransform>();
        if (sourceRT != null) {
            sourceWidth = sourceRT.rect.width;
            sourceHeight = sourceRT.rect.height;
        }
        
        float xOffset = 0.0f;
        if (alignment == ToolTipAlignment.Right) {
            // Moves centre-to-centre by half of each width plus padding. E.g. source 100 wide,
            // tooltip 200 wide: (100+200)/2+25 = 175.
            xOffset = ((sourceWidth + tooltipRT.rect.width) / 2.0f) + PADDING;
        } else if (alignment == ToolTipAlignment.Left) {
            xOffset = -((sourceWidth + tooltipRT.rect.width) / 2.0f) - PADDING;
        }
        
        float yOffset = 0.0f;
        if (alignment == ToolTipAlignment.Up) {
            yOffset = ((sourceHeight + tooltipRT.rect.height) / 2.0f) + PADDING;
        } else if (alignment == ToolTipAlignment.Bottom) {
            yOffset = -((sourceHeight + tooltipRT.rect.height) / 2.0f) - PADDING;
        }
        
        // attach the tooltip to the parent panel and calculate the position offset.
        tooltipRT.SetParent(toolTipPanel.transform, true);
                
        var position = tooltipRT.anchoredPosition;
        position.y += yOffset;

		// On mobile the tooltip is horizontally centred in the panel and the Left/Right offset is
		// ignored.
		if (UIManager.instance.uiType == UIType.Mobile)
		{
			position.x = 0.0f;
		}
		else
		{
			position.x += xOffset;
		}
        
        tooltipRT.anchoredPosition = position;

        // calculate the tooltip rect.
        Rect toolTipRect = new Rect();
        toolTipRect.width = tooltipRT.rect.width;
        toolTipRect.height = tooltipRT.rect.height;
        // Uses localPosition as the centre, which assumes the tooltip pivot is centred within the
        // panel's space.
        toolTipRect.center = new Vector2(tooltipRT.localPosition.x, tooltipRT.localPosition.y);
        
        // calculate the tooltip offset needed to stay in bounds.
        xOffset = 0.0f;
        yOffset = 0.0f;
        
        var panelRect = toolTipPanel.GetComponent<RectTransform>().rect;
        // Only one side per axis is corrected; a tooltip wider than the panel is pushed in from
        // the left edge only.
        if (toolTipRect.xMin < panelRect.xMin) {
            // Pushes the tooltip inside by the overflow plus padding. E.g. panel xMin -500,
            // tooltip xMin -540: offset 40+25 = 65.
            xOffset = (panelRect.xMin - toolTipRect.xMin) + PADDING;
        } else if (toolTipRect.xMax > panelRect.xMax) {
            xOffset = (panelRect.xMax - toolTipRect.xMax) - PADDING;
        } 
        
        if (toolTipRect.yMin < panelRect.yMin) {
            yOffset = (panelRect.yMin - toolTipRect.yMin) + PADDING;
        } else if (toolTipRect.yMax > panelRect.yMax) {
            yOffset = (panelRect.yMax - toolTipRect.yMax) - PADDING;
        }
        
        position.x += xOffset;
        position.y += yOffset;
        
        tooltipRT.anchoredPosition = position;
        
        // show the tooltip window.
        m_toolTipWindow.Show();
        
        // Set only after a successful show, so the mobile tap-to-hide check resumes for this
        // tooltip.
        m_isHiding = false;
    }
    
    // hide the tooltip.
    public void HideToolTip() {
        if (m_toolTipWindow != null) {
            // The panel is deactivated only when the hide animation completes, via
            // HideToolTipComplete.
            m_toolTipWindow.Hide(HideToolTipComplete);
            
            m_isHiding = true;
        }
    }
    
    //
    // callback(s).
    //
    private void HideToolTipComplete() {
        if (toolTipPanel != null) {
            toolTipPanel.SetActive(false);
        }
    }
}
