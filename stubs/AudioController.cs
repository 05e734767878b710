// Stand-in for the audio controller add-on, which can't be had here: no sound is made; what would
// play is printed, one line each.
using System;
using System.Globalization;

public class AudioObject
{
	public float pitch = 1f;
}

public static class AudioController
{
	public static AudioObject Play(string audioID)
	{
		Console.WriteLine("audio " + audioID);
		return new AudioObject();
	}

	public static AudioObject Play(string audioID, float volume, float delay, float startTime)
	{
		return Play(audioID);
	}

	public static void SetGlobalVolume(float volume)
	{
		Console.WriteLine("audio volume " + volume.ToString(CultureInfo.InvariantCulture));
	}
}
