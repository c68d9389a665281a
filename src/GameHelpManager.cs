/*
 * Serves help pages from the "game_help" config, an ordered list of page names. Navigation works
 * by name: the index of a name is looked up, stepped by one and wrapped at either end, and the
 * name at the new index is returned. Titles, hints and descriptions are localized texts whose keys
 * are a fixed prefix plus the page name. Initialize sets initialized even when the config fails to
 * load; the page methods then return 0 or an empty string.
 */
using Alvedex;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GameHelpManager : MonoBehaviourSingleton<GameHelpManager> {
	// properties
	public bool initialized { get; private set; }

	// members
	private GameHelpConfig m_config = null;

	// constructors
	public GameHelpManager() {
	}

	// manager intialization functions
	public IEnumerator Initialize() {
		// load config
		m_config = ConfigManager.instance.GetConfig<GameHelpConfig>("config", "game_help");
		if (m_config == null) {
			Debug.LogError("unable to load config.");
		}

		initialized = true;
		yield return null;
	}

	// helper functions
	public int GetMaxPages() {
		int pageMax = 0;
		if (m_config != null && m_config.pages != null) {
			pageMax = m_config.pages.Count;
		}

		return pageMax;
	}
	/// <summary>
	/// A name not in the list gives 0 even with isOneBased, the same value the first page gets when
	/// zero-based.
	/// </summary>
	public int GetPageIndex(string pageName, bool isOneBased = false) {
		int pageIndex = 0;
		if (m_config != null && m_config.pages != null) {
			if (m_config.pages.Contains(pageName)) {
				pageIndex = m_config.pages.IndexOf(pageName);
				if (isOneBased) {
					pageIndex++;
				}
			}
		}

		return pageIndex;
	}
	public string GetFirstPage() {
		string firstPageName = string.Empty;
		if (m_config != null && m_config.pages != null) {
			// for preventing null or out of index errors from the UI
			if (m_config.pages.Count > 0) {
				firstPageName = m_config.pages[0];
			}
		}

		return firstPageName;
	}
	public string GetPrevPage(string pageName) {
		string prevPageName = string.Empty;
		if (m_config != null && m_config.pages != null) {
			// An unknown name gives 0 - 1 = -1 here, so it wraps to the last page; with three
			// pages, the first page (index 0) also goes to index 2.
			int index = GetPageIndex(pageName) - 1;

			// wrap
			if (index < 0) {
				index = GetMaxPages() - 1;
			}

			prevPageName = m_config.pages[index];
		}

		return prevPageName;
	}
	public string GetNextPage(string pageName) {
		string nextPageName = string.Empty;
		if (m_config != null && m_config.pages != null) {
			// With three pages, the last one (index 2) gives 3, which wraps to 0; an unknown name
			// gives 1, the second page.
			int index = GetPageIndex(pageName) + 1;

			// wrap
			if (index >= GetMaxPages()) {
				index = 0;
			}

			nextPageName = m_config.pages[index];
		}

		return nextPageName;
	}
	public string GetHelpTitle(string pageName) {
		Dictionary<string, string> args = new Dictionary<string, string> {};
		return LocalizationManager.instance.GetText("GameHelpTitle_" + pageName, args);
	}
	public string GetHelpHint(string pageName) {
		Dictionary<string, string> args = new Dictionary<string, string> {};
		return LocalizationManager.instance.GetText("GameHelpHint_" + pageName, args);
	}
	public string GetHelpDesc(string pageName) {
		Dictionary<string, string> args = new Dictionary<string, string> {};
		// Only the traits page gets arguments: the seat name and number of the first candidate
		// level unlock; with no unlocks its text is requested with no arguments.
		if (pageName == "traits") {
			// send first level unlock as an argument
			List<int> levelUnlocks = TraitsManager.instance.GetCandidateLevelUnlocks();
			if (levelUnlocks != null && levelUnlocks.Count > 0) {
				int firstLevelUnlock = levelUnlocks[0];
				args.Add("seatName", CandidateManager.instance.GetSeatNameLocalized(firstLevelUnlock));
				args.Add("seatNumber", firstLevelUnlock.ToString());
			}
		}

		return LocalizationManager.instance.GetText("GameHelpDesc_" + pageName, args);
	}
}
