/*
 * Plays the Game screen through the Session host with taps, key lines and waits. It checks the
 * board against the shipped level XML, saved progress, hints in pack 0 and in other packs, reload
 * and back, the editor's key N, the interstitial and the rate window. Each test starts with Open,
 * which boots the Game scene and sets pack and level before its first wait, and then reads results
 * through V and the captured Output.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

public class GameTests : Session
{
	/// <summary>The level's node in its pack file, as the game ships it.</summary>
	static XmlNode Level(int box, int level)
	{
		XmlDocument xml = new XmlDocument();
		xml.Load(Path.Combine(AppContext.BaseDirectory, "Resources", "Levels", box + ".xml"));
		// Single throws unless exactly one child has an n attribute equal to the level.
		return xml.DocumentElement.ChildNodes.Cast<XmlNode>().Single(n => n.Attributes["n"].Value == level.ToString());
	}

	[Fact]
	public void TheBoardIsTheLevelsLayout()
	{
		Open(1, 1);
		XmlNode level = Level(1, 1);
		int size = V.maxXY;
		// rows top first; the cell at position k = row from the bottom * size + column
		string[] rows = level.ChildNodes.Cast<XmlNode>().Skip(3).Select(n => n.InnerText).ToArray();
		// A cell off the board reads as a blank, so it never counts as a neighbour; ToLower makes
		// an upper-case letter match its lower-case home letter.
		char Cell(int r, int c) => r < 0 || c < 0 || r >= size || c >= size ? ' ' : char.ToLower(rows[size - 1 - r][c]);
		// The first child lists, comma-separated, which tile starts on each cell; the fourth child
		// on are the rows.
		int[] order = level.ChildNodes[0].InnerText.Split(',').Select(int.Parse).ToArray();

		Assert.Equal(5, size);
		Assert.Equal("level 1", Text("NumLevel"));
		for (int k = 0; k < V.maxSQ; k++)
		{
			Square home = V.square[k];
			char c = rows[size - 1 - k / size][k % size];
			Assert.Equal(order[k], V.numPos[k]);
			// A letter from a to g marks a home cell whose type is minus its place in the
			// alphabet: 'c' gives -3.
			if (c >= 'a' && c <= 'g') Assert.Equal(-(c - 'a' + 1), home.type);
			if (c >= '1' && c <= '7')
			{
				int r = k / size, col = k % size;
				// num must count the neighbours that hold the same digit or its letter: for '2', a
				// neighbour '2' or 'b' counts, so a '2' beside one 'b' and one '2' has num 2.
				int same = new[] { Cell(r - 1, col), Cell(r + 1, col), Cell(r, col - 1), Cell(r, col + 1) }.Count(n => n == Cell(r, col) || n - 'a' + '1' == c);
				Assert.Equal(same, home.num);
				Assert.Equal((Color)V.HexToRGB(V.colors[c - '1']), home.GetComponent<SpriteRenderer>().color);
			}
		}
		Assert.Contains(V.square, s => s.type < 0);
		// Every tile with type 0 or below must start on its home cell.
		Assert.All(V.square.Where(s => s.type <= 0), s => Assert.Equal(s.startNumPos, s.numPos));
	}

	[Fact]
	public void SolvingALevelSavesProgressAndNextGoesOn()
	{
		Open(1, 1);
		Solve();
		Assert.True(V.levelComplete);
		// Pack 1's open level becomes 2, and Save has already written it to the prefs file.
		Assert.Equal(2, V.openLevesPack[1]);
		Assert.Contains("openLevesPack1=2", File.ReadAllLines(Path.Combine(Data, "PlayerPrefs.txt")));
		Tap("ButtonNext");
		Wait(1.5f);
		Assert.Equal("level 2", Text("NumLevel"));

		// Level 5 is the last of pack 1's five, so Next leads back to the main menu instead of to
		// a level 6.
		Open(1, 5);
		Solve();
		Tap("ButtonNext");
		Wait(1.5f);
		Assert.Equal("MainMenu", V.windowName);
	}

	/// <summary>A movable tile away from its home cell.</summary>
	static Square Astray() => V.square.First(s => s.type > 0 && s.type != 9 && s.numPos != s.startNumPos);

	[Fact]
	public void AHintInTheFirstPackPinsTheSelectedTileAtHome()
	{
		Open(0, 2);
		Tap("ButtonHint");
		Wait(0.5f);
		Assert.True(Shown("RULES4"));
		// A tap in the middle of the 640x960 screen closes the rules window.
		Tap(new Vector3(320, 480, 0));
		Assert.False(V.hintMenu);

		Square tile = Astray();
		Tap(tile.transform.position);
		Tap("ButtonHint");
		Wait(1.5f);
		Assert.Equal(tile.startNumPos, tile.numPos);
		// A pinned tile's type turns negative, like a fixed home cell's.
		Assert.True(tile.type < 0);
		Assert.False(V.hint);
	}

	[Fact]
	public void AHintInOtherPacksAsksAndSpendsOne()
	{
		Open(1, 2);
		Assert.Equal(3, V.hintsToday);
		Square tile = Astray();
		Tap(tile.transform.position);
		Tap("ButtonHint");
		Wait(0.5f);
		Assert.True(Shown("CONFIRM"));
		Tap("ButtonYes");
		Wait(1.5f);
		Assert.Equal(2, V.hintsToday);
		Assert.Equal(tile.startNumPos, tile.numPos);
		Assert.True(tile.type < 0);

		// With no hints left, Yes closes the window without moving the tile, and the count stays
		// at zero.
		V.hintsToday = 0;
		tile = Astray();
		Tap(tile.transform.position);
		Tap("ButtonHint");
		Wait(0.5f);
		Tap("ButtonYes");
		Wait(1.5f);
		Assert.False(Shown("CONFIRM"));
		Assert.False(V.hint);
		Assert.NotEqual(tile.startNumPos, tile.numPos);
		Assert.Equal(0, V.hintsToday);
	}

	[Fact]
	public void ReloadKeepsTheLevelAndBackGoesToSelectLevel()
	{
		Open(1, 2);
		SPGame first = V.spGame;
		Tap("ButtonReload");
		Wait(1.5f);
		// Reload builds a new SPGame on the same level instead of keeping the old one.
		Assert.NotSame(first, V.spGame);
		Assert.Equal("level 2", Text("NumLevel"));
		Assert.True(V.spGame.act);

		Tap("ButtonBack");
		Wait(1.5f);
		Assert.Equal("SelectLevel", V.windowName);
	}

	[Fact]
	public void InTheEditorKeyNCompletesTheLevel()
	{
		Open(1, 1, editor: true);
		Player.Run("key N");
		Wait(0.5f);
		Assert.True(V.levelComplete);
		Assert.True(Shown("ButtonNext"));
		Assert.Equal(2, V.openLevesPack[1]);
	}

	[Fact]
	public void ProgressOutlivesARestart()
	{
		Open(1, 1, editor: true);
		Player.Run("key N");
		Wait(0.5f);
		Boot("MainMenu");
		Wait(1.5f);
		Assert.Equal("1/5", Text("TxtNum1"));
	}

	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public void TheInterstitialFollows100SecondsOfPlayOffTheEditor(bool editor)
	{
		Open(1, 2, editor);
		// At 100 seconds the counter is reset once the level ends either way, but the ad is shown
		// only outside the editor.
		V.timeInGame = 100;
		if (editor) Player.Run("key N");
		else Solve();
		Wait(2f);
		Assert.Equal(0, V.timeInGame);
		Assert.Equal(!editor, Output.Contains("ads showInterstitial ItemStore"));
	}

	[Fact]
	public void TheRateWindowOpensAt125AndItsYesOpensThePage()
	{
		// 1 level done in pack 1 and 123 in pack 7: the next one makes 125
		Progress(1, 2, 1, 1, 1, 1, 1, 124);
		Open(1, 2, editor: true);
		Player.Run("key N");
		Wait(0.5f);
		Assert.True(Shown("RATE"));
		Tap("ButtonYes");
		Assert.False(Shown("RATE"));
		Assert.Contains("OpenURL http://number-puzzle.example", Output);
	}

	[Fact]
	public void AnOpenWindowTakesTheTapAwayFromTheBoard()
	{
		Open(0, 2);
		Tap("ButtonRules");
		Assert.True(Shown("RULES1"));
		// The tap closes the rules window and is not passed to the board, so no tile is selected.
		Tap(Astray().transform.position);
		Assert.False(Shown("RULES1"));
		Assert.Null(V.selectedSquare);
	}
}
