// Rounds played in the scene that the example builds, through its commands, as a player would.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit makes a new instance for each test, so each test gets its own host and found list; the
/// Engine scene is static and shared, which is why the assembly runs tests one at a time.
/// </summary>
public abstract class Round {
	protected Host host = new Host();
	protected List<int> found = new List<int>();

	/// <summary>
	/// Game.current and DEBUG_SELECT are static and would carry wins, finds and the switch over
	/// from an earlier test.
	/// </summary>
	protected Round() {
		Game.current = new Game();
		Constants.DEBUG_SELECT = false;
	}

	protected string Do(string command) => host.Do(command);
	protected HiddenObject[] Slots => host.Slots();
	protected string Timer => host.game.textTimer.text;
	/// <summary>
	/// Counts the copies still in the scene by the name Instantiate gives them.
	/// </summary>
	protected int Explosions => Engine.objects.Count(o => o.name == "explosion(Clone)");

	/// <summary>Taps the scene where `show` puts the object that a panel entry asks for.</summary>
	protected string Find(HiddenObject entry) {
		// The index is recorded before the tap, and the click uses the scene object's printed
		// position rounded to whole pixels.
		found.Add(entry.data.index);
		Vector3 p = Host.ScreenOf(entry.data.ho.transform);
		return Do($"click {p.x:0} {p.y:0}");
	}

	protected string FindAll() {
		string log = "";
		// Always taps the first entry left and stops once all are null; the cap of 30 ends the
		// loop if a find never clears an entry.
		for (int i = 0; i < 30 && Slots.Any(s => s != null); i++) log += Find(Slots.First(s => s != null));
		return log;
	}

	/// <summary>
	/// Counts whole lines equal to the given one, so "sound win" does not count "sound wins".
	/// </summary>
	protected static int Count(string log, string line) => log.Split('\n').Count(l => l == line);
}

public class StartTests : Round {
	[Fact]
	public void ARoundStartsFromTheMapWithItsQuest() {
		Do("play 1 1 1 1 12");
		Assert.Equal(5, Slots.Select(s => s.data.index).Distinct().Count());
		var scene = Engine.objects.Where(o => o.transform.parent == host.game.parent).Select(o => o.GetComponent<HiddenObject>()).Where(h => h != null).ToList();
		Assert.True(scene.Single(h => h.data.index == 12).isQuestObject);
		// Map line "1 100 80", a 100x80 image scaled 0.8 x 0.75.
		Vector3 p = scene.Single(h => h.data.index == 1).transform.localPosition;
		Assert.Equal((90f, -70f), (p.x, p.y));
		// 219 seconds at difficulty 0; three wins give 3:09, ten seconds less each.
		Assert.Equal("3:39", Timer);
	}

	[Fact]
	public void TextModesShowSixLowerCaseTexts() {
		Do("play 1 1 3 1");
		// The text after the first "=" of each line, lower-cased, as the panel shows it.
		var texts = File.ReadAllLines("Resources/strings.txt").Select(l => l.Split('=')[1].ToLower());
		Assert.Equal(6, Slots.Length);
		Assert.All(Slots, s => Assert.Contains(s.text.text, texts));
	}

	[Fact]
	public void SideTwoMirrorsTheScene() {
		Do("play 1 2 1 1");
		var one = Engine.objects.Single(o => o.name.StartsWith("1 ("));
		// 934: the object's x of 50 plus its width of 40, taken from the 1024 width of the scene.
		Assert.Equal(1024 - 50 - 40, one.transform.localPosition.x);
		Assert.Equal(-1, one.transform.localScale.x);
	}

	[Fact]
	public void EachRoundWonAddsAnObjectAndTakesTenSeconds() {
		for (int i = 0; i < 3; i++) Game.current.Success(1);
		Do("play 1 1 1 1");
		Assert.Equal("3:09", Timer);
		Find(Slots[0]);
		// Difficulty 3 makes the target 13 instead of 10.
		Assert.Equal("1/13", host.game.progressor.text.text);
	}
}

public class FindTests : Round {
	[Fact]
	public void TappingAnObjectOfThePanelFindsIt() {
		Do("play 1 1 1 1");
		HiddenObject entry = Slots[2];
		Assert.StartsWith("sound collect\n", Find(entry));
		Assert.DoesNotContain(entry.data.index, Slots.Select(s => s.data.index));
		Assert.Equal("1/10", host.game.progressor.text.text);
		// Two frames, enough for the found object's delayed removal.
		Do("wait 0.1");
		Assert.DoesNotContain(entry.data.ho.gameObject, Engine.objects);
	}

	[Fact]
	public void FiveMissesCostTimeThatGrowsAndAHitStartsTheCountAgain() {
		Do("play 1 1 1 1");
		string log = "";
		// A point of the scene with no object, so each click is a miss.
		for (int i = 0; i < 4; i++) log += Do("click 10 590");
		Find(Slots[0]);
		for (int i = 0; i < 4; i++) log += Do("click 10 590");
		// Four misses, a find, four more: all eight only touch, so the find reset the count.
		Assert.Equal(8, Count(log, "sound touch"));
		Assert.Equal("sound error\n", Do("click 10 590"));
		Assert.Contains(Engine.objects, o => o.GetComponent<tk2dTextMesh>()?.text == "-5");
		Do("wait 1");
		// From 3:39, the -5 and about a second of waiting give 3:33.
		Assert.Equal("3:33", Timer);
		for (int i = 0; i < 5; i++) Do("click 10 590");
		Do("wait 1");
		// Five more misses and a one-second wait take 11 seconds, so this penalty is larger.
		Assert.Equal("3:22", Timer);
	}

	[Fact]
	public void TheLastFindWinsAndPrizesComeOnlyTheFirstTime() {
		Do("play 1 1 1 1");
		string log = FindAll();
		Assert.Equal(0, Count(log, "sound touch"));
		Assert.Equal(found.Count(i => i <= 9), Count(log, "sound wins"));
		// The win sound and dialog come about a second after the last find.
		Assert.Equal("sound win\n", Do("wait 1.1"));
		Assert.Equal("Hints used: 0", host.game.dialogSuccess.textHints.text);
		Assert.True(host.game.dialogSuccess.isVisible);
		var first = found.ToList();
		found.Clear();
		Do("play 1 1 1 1");
		log = FindAll();
		// The first win raised difficulty to 1, so the target is 11.
		Assert.Equal(11, found.Count);
		Assert.Equal(found.Count(i => i <= 9 && !first.Contains(i)), Count(log, "sound wins"));
	}
}

public class CountdownTests : Round {
	[Fact]
	public void TheCountdownRunsOutAndTheKeyLeaves() {
		Do("play 1 1 1 1");
		Do("wait 210");
		// 219 seconds less 210 leaves 9, and the timer has turned red.
		Assert.Equal("0:09", Timer);
		Assert.Equal(new Color(1, 0, 0, 1), host.game.textTimer.color);
		Assert.Contains("sound timeout", Do("wait 15"));
		Assert.Equal("0:00", Timer);
		Assert.True(host.game.dialogTimesUp.isVisible);
		// On the time-up dialog Escape loads the menu scene, which the stub logs.
		Assert.Equal("scene SceneMenu\n", Do("key Escape"));
	}

	[Fact]
	public void PauseHoldsTheTimerUntilContinue() {
		Do("play 1 1 1 1");
		// Escape during play opens the pause dialog.
		Assert.Equal("sound pause_on\n", Do("key Escape"));
		string time = Timer;
		Do("wait 10");
		Assert.Equal(time, Timer);
		Do("key Escape");
		Assert.False(host.game.dialogPaused.isVisible);
		Do("wait 2");
		Assert.NotEqual(time, Timer);
	}
}

public class HintTests : Round {
	[Fact]
	public void TheHintButtonShowsAnObjectOfThePanel() {
		Do("play 1 1 1 1");
		Do("press hint");
		Do("wait 0.5");
		Assert.True(Slots.Single(s => s.data.isHinted).data.ho.transform.localScale.x > 1);
		Assert.False(host.hint.isEnable);
	}

	[Fact]
	public void EachHintPicksAnotherObjectNoneWhilePausedAndTheWinCountsThem() {
		Do("play 1 1 1 1");
		Do("press hint");
		// 63 seconds outlast the hint's wait of about a minute, so the button takes the second
		// press.
		Do("wait 63");
		Do("press hint");
		Assert.Equal(2, Slots.Count(s => s.data.isHinted));
		Do("wait 63");
		Do("key Escape");
		Do("press hint");
		// While paused the press finds no new object.
		Assert.Equal(2, Slots.Count(s => s.data.isHinted));
		Do("key Escape");
		Do("press bomb");
		Do("wait 1.1");
		Do("press bomb");
		Do("wait 1.1");
		// Two bombs of five entries reach the target of 10 and win; the dialog counts the two
		// hints.
		Assert.Equal("Hints used: 2", host.game.dialogSuccess.textHints.text);
	}

	[Fact]
	public void TheDotsDrainThenRefillForAboutAMinute() {
		Do("play 1 1 1 1");
		Do("press hint");
		Do("wait 2.1");
		Assert.All(host.hint.pipki, p => Assert.Equal("pipka-gray", p.spriteName));
		// At 61.6 seconds the hint is still off; at 62.2 it is back.
		Do("wait 59.5");
		Assert.False(host.hint.isEnable);
		Do("wait 0.6");
		Assert.True(host.hint.isEnable);
		Assert.All(host.hint.pipki, p => Assert.Equal("pipka-blue", p.spriteName));
	}

	[Fact]
	public void WhileCoolingTheButtonSaysWhenInADialogThatSlidesBack() {
		Do("play 1 1 1 1");
		Do("press hint");
		Do("wait 9.9");
		Do("press hint");
		// Pressed about ten seconds into the wait, so 52 seconds remain.
		Assert.Equal("Hint will be available in 52 seconds", host.hint.hintText.text);
		Do("wait 1");
		Assert.Equal(853, host.hint.hintDialog.transform.localPosition.y);
		Do("wait 2");
		Assert.Equal(1080, host.hint.hintDialog.transform.localPosition.y);
	}
}

public class BombTests : Round {
	[Fact]
	public void TheBombExplodesThePanelObjectsWhileTheTimerStands() {
		Do("play 1 1 1 1");
		var before = Slots.Select(s => s.data.index).ToList();
		string time = Timer;
		Do("press bomb");
		// One explosion for each of the five entries, each counted as found.
		Assert.Equal(5, Explosions);
		Assert.Equal("5/10", host.game.progressor.text.text);
		Assert.Empty(Slots.Select(s => s.data.index).Intersect(before));
		Do("wait 0.9");
		// Still the same time 0.9 seconds into the bomb; the timer moves again only after its one
		// second ends.
		Assert.Equal(time, Timer);
		Do("wait 1.2");
		Assert.NotEqual(time, Timer);
	}

	[Fact]
	public void ABombThatReachesTheTargetWinsAndNoneFollows() {
		Do("play 1 1 1 1");
		Do("press bomb");
		Do("wait 1.1");
		Do("press bomb");
		Do("wait 1.1");
		Assert.True(host.game.dialogSuccess.isVisible);
		Do("press bomb");
		// After the win the third press is ignored: only the first two bombs' ten explosions
		// exist.
		Assert.Equal(10, Explosions);
	}
}

public class SelectTests : Round {
	[Fact]
	public void TestersSeeNumbersAndAnEntryTapMarksItsObject() {
		// Set after the constructor's reset and before play, so the new round reads it.
		Constants.DEBUG_SELECT = true;
		Do("play 1 1 3 1");
		Assert.Equal("L:1 S:1 M:3 I:1", host.game.textDebug.text);
		Assert.All(Slots, s => Assert.Equal(s.data.name, s.number.text));
		// Taps panel entry 2, whose scene object then shows the entry's name and click area,
		// printed in Rect's "(x:" form.
		Do("press slot 2");
		HiddenObject target = Slots[2].data.ho;
		Assert.True(target.number.gameObject.activeSelf);
		Assert.StartsWith(Slots[2].data.name + " (x:", target.number.text);
	}
}
