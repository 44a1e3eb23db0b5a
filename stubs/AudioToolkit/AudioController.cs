// Stand-in for the audio toolkit's AudioController: Play, PlayMusic, Stop and SetCategoryVolume print what they are asked. Not the toolkit's code.
using System;
using System.Globalization;

/// <summary>
/// There is no sound device here: each call prints one line, e.g. "audio: Play Jump",
/// "audio: volume Music 0".
/// </summary>
public static class AudioController
{
	public static void Play(string audioId)
	{
		Console.WriteLine("audio: Play " + audioId);
	}

	public static void PlayMusic(string audioId)
	{
		Console.WriteLine("audio: PlayMusic " + audioId);
	}

	public static void Stop(string audioId)
	{
		Console.WriteLine("audio: Stop " + audioId);
	}

	public static void SetCategoryVolume(string category, float volume)
	{
		Console.WriteLine("audio: volume " + category + " " + FormatVolume(volume));
	}

	/// <summary>
	/// Invariant culture, shortest form that reads back the same: "0", "1", "0.01", "0.35".
	/// </summary>
	private static string FormatVolume(float volume)
	{
		if (volume == 0f)
		{
			return "0";
		}
		return volume.ToString(CultureInfo.InvariantCulture);
	}
}
