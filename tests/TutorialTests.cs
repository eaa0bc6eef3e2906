/*
 * Checks that the tutorial's first Next lays every tile at its home and shows "correct", and only
 * the second Next moves on to screen 2 of 10.
 */
using System.Linq;
using Xunit;

public class TutorialTests : Session
{
	[Fact]
	public void NextShowsTheSolutionThenOpensTheNextScreen()
	{
		Boot("Tutorial");
		Wait(2f);
		Assert.Equal("screen 1 / 10", Text("NumLevel"));
		Tap("ButtonNextTutor");
		Wait(1.5f);
		Assert.Equal("correct", Text("TxtNext"));
		Assert.All(Enumerable.Range(0, V.maxSQ), k => Assert.Equal(k, V.numPos[k]));

		Tap("ButtonNextTutor");
		Wait(1.5f);
		Assert.Equal("screen 2 / 10", Text("NumLevel"));
	}
}
