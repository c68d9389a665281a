/*
 * Pages through help entries held by the help manager. The current page key is stored, and each
 * page change redraws the title, image, hint, description, scroll position and page counter from
 * that key. Populate picks the start page and whether the page controls are hidden for the
 * first-time flow.
 */
using Alvedex;
using UnityEngine;
using UnityEngine.UI;

public class GameHelpDialog : BaseDialog
{
    public Image helpImage;
    public Text hintLabel;
    public Text descLabel;
    public Scrollbar descScrollBar;
    public GameObject pagePanel;
    public Text pageLabel;

    private string m_page;
    private bool m_isFTUE;

    public void Populate(string page, bool isFTUE = false)
    {
        // A null or empty page falls back to the manager's first page.
        if (string.IsNullOrEmpty(page))
        {
            page = MonoBehaviourSingleton<GameHelpManager>.instance.GetFirstPage();
        }

        m_page = page;
        m_isFTUE = isFTUE;

        Refresh();
    }

    private void Refresh()
    {
        SetTitleText(MonoBehaviourSingleton<GameHelpManager>.instance.GetHelpTitle(m_page));

        if (helpImage != null)
        {
            helpImage.sprite = MonoBehaviourSingleton<SpriteManager>.instance.GetGameHelpSprite(m_page);
        }

        if (hintLabel != null)
        {
            hintLabel.text = MonoBehaviourSingleton<GameHelpManager>.instance.GetHelpHint(m_page);
        }

        if (descLabel != null)
        {
            descLabel.text = MonoBehaviourSingleton<GameHelpManager>.instance.GetHelpDesc(m_page);
        }

        if (descScrollBar != null)
        {
            // Scroll is reset on every redraw so a new page does not open at the previous page's
            // scroll offset.
            descScrollBar.value = 1.0f;
        }

        if (pagePanel != null)
        {
            pagePanel.SetActive(!m_isFTUE);
        }

        if (pageLabel != null)
        {
            int page = MonoBehaviourSingleton<GameHelpManager>.instance.GetPageIndex(m_page, true);
            int maxPages = MonoBehaviourSingleton<GameHelpManager>.instance.GetMaxPages();
            // Shows text such as "3 / 7", built from the manager's index and page count.
            pageLabel.text = page + " / " + maxPages;
        }
    }

    public void OnPrevPage()
    {
        // What happens when stepping past either end is left to the manager's prev and next
        // lookups.
        m_page = MonoBehaviourSingleton<GameHelpManager>.instance.GetPrevPage(m_page);
        Refresh();
    }

    public void OnNextPage()
    {
        m_page = MonoBehaviourSingleton<GameHelpManager>.instance.GetNextPage(m_page);
        Refresh();
    }
}
