/*
 * Checks RandomNotRepeat's draws without repeats, and the channel AudioManager uses for each
 * sound, including that the sound-off box keeps a sound out of the Output that Session captures.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class RandomNotRepeatTests
{
	[Fact]
	public void HandsOutEveryValueOnceBeforeAnyRepeats()
	{
		RandomNotRepeat rnd = new RandomNotRepeat(0, 7);
		// Each round of seven draws, once sorted, must be exactly 0..6: the maximum is excluded,
		// and every value comes back once per round.
		for (int round = 0; round < 3; round++)
			Assert.Equal(Enumerable.Range(0, 7), Enumerable.Range(0, 7).Select(_ => rnd.Next()).OrderBy(n => n));
	}

	[Fact]
	public void EmptyRangeThrows()
	{
		Assert.Throws<InvalidOperationException>(() => new RandomNotRepeat(3, 3).Next());
	}
}

public class AudioManagerTests : Session
{
	[Fact]
	public void PlayTurnsTheChannelsAndSoundOffLeavesThemStill()
	{
		Boot("Preloader");
		AudioSource[] channels = AudioManager.Instance.GetComponents<AudioSource>();

		AudioManager.Instance.Play("SoundShowUpDown");
		Assert.Equal("SoundUpDown", channels[1].clip.name);
		AudioManager.Instance.Play("SoundShowLock");
		Assert.Null(channels[2].clip);
		AudioManager.Instance.Play("SoundButton");
		Assert.Equal("SoundButton", channels[0].clip.name);

		V.checkBoxSoundOff = true;
		AudioManager.Instance.Play("SoundError");
		V.checkBoxSoundOff = false;
		AudioManager.Instance.Play("SoundError");
		Assert.Equal("SoundError", channels[1].clip.name);
		// Only the second SoundError, played with sound on, may write its line.
		Assert.Equal(1, Output.Split('\n').Count(l => l.Trim() == "sound SoundError"));
	}
}
