/*
 * Holds a single public list of AudioClipConfig entries and has no behaviour.
 */
using System.Collections.Generic;

public class AudioConfig
{
	public List<AudioClipConfig> clips;
}
