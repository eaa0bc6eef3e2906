/*
 * Walks the screens around the game through the Session host: the preloader's Play button, the
 * main menu's counts, locks, swipes and arrows, the level grid that opens only unlocked levels,
 * and Share, which writes a PNG to the data folder and logs the score.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ScreenTests : Session
{
	[Fact]
	public void PreloaderShowsPlayAndOpensTheMainMenu()
	{
		Boot("Preloader");
		Wait(0.5f);
		// Play is still hidden half a second in; by 1.5 seconds it can be tapped.
		Assert.False(Shown("ButtonPlay"));
		Wait(1f);
		Tap("ButtonPlay");
		Wait(0.5f);
		Assert.Equal("MainMenu", V.windowName);
		Assert.True(Shown("TxtTotal"));
	}

	[Fact]
	public void MainMenuShowsProgressAndOpensAnOpenPack()
	{
		// Pack 0 opens at level 4 and pack 1 at level 3: 3 of 10 and 2 of 5 done, 5 in all, so
		// pack 1 stays locked and its button only plays the error sound.
		Progress(4, 3);
		Boot("MainMenu");
		Wait(1.5f);
		Assert.Equal("3/10", Text("TxtNum0"));
		Assert.Equal("2/5", Text("TxtNum1"));
		Assert.Equal("0/5", Text("TxtNum7"));
		Assert.Equal("5l", Text("TxtTotal"));

		Tap("ButtonSelectBox1");
		Wait(1.5f);
		Assert.Equal("MainMenu", V.windowName);
		Assert.Contains("sound SoundError", Output);

		Tap("ButtonSelectBox0");
		Wait(1.5f);
		Assert.Equal("SelectLevel", V.windowName);
		Assert.Equal(0, V.currentBox);
	}

	[Theory]
	[InlineData(5, false)]
	[InlineData(6, true)]
	public void APackOpensAtItsThreshold(int openInPack3, bool open)
	{
		// 10 + 5 + 5 levels done, and 4 or 5 in pack 3: 24 or 25
		Progress(11, 6, 6, openInPack3);
		Boot("MainMenu");
		Wait(1.5f);
		Assert.Equal(open, Shown("Play1"));
		Assert.Equal(!open, Shown("Lock1"));
		Assert.False(Shown("Play2"));
	}

	[Fact]
	public void ASwipeAndTheArrowsTurnThePage()
	{
		Boot("MainMenu");
		Wait(1.5f);
		Transform screen = GameObject.Find("Screen").transform;
		// a swipe that starts on an open pack does not open it
		Drag(new Vector3(300, 620, 0), new Vector3(20, 620, 0));
		Wait(1.5f);
		// A swipe from x 300 to x 20 moves the screen one page, 680 units to the left.
		Assert.Equal(-680f, screen.localPosition.x);
		Assert.Equal("MainMenu", V.windowName);

		Tap("ButtonLeft");
		Wait(0.5f);
		Assert.Equal(0f, screen.localPosition.x);
		Tap("ButtonRight");
		Wait(0.5f);
		Assert.Equal(-680f, screen.localPosition.x);
	}

	/// <summary>
	/// Buttons run five to a row, 120 apart, from (80, 720): button 7 sits at (200, 600).
	/// </summary>
	static Vector3 LevelButton(int n) => new Vector3(80 + (n - 1) % 5 * 120, 720 - (n - 1) / 5 * 120, 0);

	[Fact]
	public void SelectLevelOpensUnlockedLevelsOnly()
	{
		Progress(3);
		Boot("SelectLevel");
		Wait(1f);
		LevelButton[] buttons = Object.FindObjectOfType<SPSelectLevel>().levelButton.ToArray();
		Assert.Equal(10, buttons.Length);
		Assert.Equal(Enumerable.Range(1, 10), buttons.Select(b => b.num));
		// Only the three open levels show their number; locked buttons have empty text.
		Assert.Equal(new[] { "1", "2", "3", "", "" }, buttons.Take(5).Select(b => b.GetComponentInChildren<TextMesh>().text));
		Assert.Equal(3, buttons.Count(b => b.unlocked));

		// Neither a tap on locked level 4 nor a drag that starts on level 2 opens a level.
		Tap(LevelButton(4));
		Drag(LevelButton(2), LevelButton(2) + new Vector3(60, 0, 0));
		Wait(1f);
		Assert.Equal("SelectLevel", V.windowName);

		Tap(LevelButton(2));
		Wait(1f);
		Assert.Equal("Game", V.windowName);
		Assert.Equal("level 2", Text("NumLevel"));
	}

	[Fact]
	public void SelectLevelBackReturnsToTheMainMenu()
	{
		Boot("SelectLevel");
		Wait(1f);
		Tap("ButtonBack");
		Wait(0.5f);
		Assert.Equal("MainMenu", V.windowName);
	}

	[Fact]
	public void ShareWritesTheScreenshotAndTellsTheScore()
	{
		Progress(4, 3);
		Boot("MainMenu");
		Wait(1.5f);
		Tap("ButtonShare");
		Wait(0.5f);
		byte[] png = File.ReadAllBytes(Path.Combine(Data, "ScreenShot.png"));
		// The first eight bytes must be the PNG file signature.
		Assert.Equal(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, png.Take(8));
		Assert.Contains("My progress of 5 levels!", Output);
	}
}
