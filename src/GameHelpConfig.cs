/*
 * Holds a single public list of page strings and has no behaviour.
 */
using System.Collections.Generic;

public class GameHelpConfig
{
	public List<string> pages;
}
