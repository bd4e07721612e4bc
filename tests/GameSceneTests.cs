/*
 * Plays the Game scene through Session commands and reads the results from the log, from component
 * state and from the active scene. Helpers tick the Engine frame by frame until a log line or
 * condition appears, and keep output offsets so that only lines written after a point are counted.
 * The path runs through the intro, the memory game, a five-question quiz and the timed final game,
 * whose error count against a limit of two picks either the bad ending or the PC that loads the
 * good one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The Game scene as the Player lays it out, played with its input commands.</summary>
public class GameSceneTests : Session
{
    /// <summary>
    /// AnswerQuestion indexes this array with Scenes.QuizAnswer, so the order must match its
    /// answers; (answer + 1) % 4 always names another color, e.g. 3 (Orange) gives 0 (Blue).
    /// </summary>
    private static readonly string[] Colored = { "Blue", "Red", "Green", "Orange" };

    /// <summary>Where the current run's output begins.</summary>
    private int start;

    /// <summary>
    /// xUnit makes a new instance per test, so each test starts its own Game scene with start at 0.
    /// A test that restarts the scene must first move start to the output's end, or ReachStage
    /// would find the earlier run's stage lines.
    /// </summary>
    public GameSceneTests()
    {
        Runner.Start(Scenes.Game);
    }

    [Fact]
    public void IntroClickHidesTheCanvasAndStartsTheSequence()
    {
        Run("wait 1");
        Assert.DoesNotContain("[MainGameManager]", Output);

        Run("click Intro");
        Assert.False(Get<Canvas>("Intro").enabled);
        Assert.Contains("[MainGameManager] Этап 1/22: Phrase", Output);
        Assert.Contains("[audio] phrase_intro", Output);
    }

    [Fact]
    public void StagesMoveTheCameraLightTheLampAndBringPropsInAndOut()
    {
        Run("click Intro");
        WaitFor(() => Output.Contains("Камера доехала"));
        Camera cam = Get<Camera>("Main Camera");
        Assert.Equal(new Vector3(0f, 0f, -10f), cam.transform.position);
        Assert.Equal(5f, cam.orthographicSize);
        Assert.False(Get<CameraControler>("Main Camera").enabled);

        Reach("Rules", "Объект на столе.");
        Assert.True(Get<SpriteRenderer>("Lamp").enabled);
        Assert.Equal(new Vector2(1.5f, 1.2f), (Vector2)Named("Rules").transform.position);

        Reach("Rules", "Объект ушёл за боковой край и выключен.");
        Assert.False(Named("Rules").activeSelf);
        // Half the view width at orthographic size 5 and 16:9 is 5 × 16 / 9 ≈ 8.889, so the prop
        // is parked 2 units past the side edge, at x ≈ 10.889.
        Assert.Equal(5f * 16f / 9f + 2f, Named("Rules").transform.position.x, 3);

        ReachStage("MemoryGame");
        Assert.Equal(new Vector2(-2.4f, 0.3f), (Vector2)Named("Blue").transform.position);
        Assert.Equal(new Vector2(2.4f, 0.3f), (Vector2)Named("Orange").transform.position);

        Run("call Orange DespawnButton", "wait 2.5");
        Assert.False(Named("Orange").activeSelf);
        Assert.Equal(11.3f, Named("Orange").transform.position.y, 3);
    }

    [Fact]
    public void CameraSetterAppliesItsDefaultsAtOnceAndHandsTheCameraBack()
    {
        Run("call Main Camera ApplyCamera");
        Camera cam = Get<Camera>("Main Camera");
        Assert.Equal(new Vector3(0f, 0f, -10f), cam.transform.position);
        Assert.Equal(5f, cam.orthographicSize);
        Assert.False(Get<CameraControler>("Main Camera").enabled);

        Run("call Main Camera EnableController");
        Assert.True(Get<CameraControler>("Main Camera").enabled);
    }

    [Fact]
    public void PauseClickAndEscapeToggleItsPanel()
    {
        Run("click Pause");
        Assert.True(Named("PausePanel").activeSelf);
        Run("key Escape");
        Assert.False(Named("PausePanel").activeSelf);
        Run("call Pause Open", "call Pause Open");
        Assert.True(Named("PausePanel").activeSelf);
    }

    [Fact]
    public void DraggedPropMovesScaledByHeightAndIsDroppedAtTheEdgeWhenItLeaves()
    {
        Run("click Intro");
        Reach("Blue", "Объект на столе.");
        Run("wait 0.1");
        // The table scale is read after the prop arrives; dragged lower, to y = -1, the prop must
        // come out larger.
        float tableScale = Named("Blue").transform.localScale.x;

        Run("drag Blue -1.5 -1");
        Vector3 moved = Named("Blue").transform.position;
        Assert.Equal(-1.5f, moved.x, 2);
        Assert.Equal(-1f, moved.y, 2);
        Assert.True(Named("Blue").transform.localScale.x > tableScale);

        // x = -9 is past the left limit, so the prop is dropped at x = -3.35 and keeps the dragged
        // y of -1.
        Run("drag Blue -9 -1");
        Vector3 dropped = Named("Blue").transform.position;
        Assert.Equal(-3.35f, dropped.x, 2);
        Assert.Equal(-1f, dropped.y, 2);
    }

    [Fact]
    public void ClickingTheRulesPropShowsTheSheetAndHidesIt()
    {
        Run("click Intro");
        Reach("Rules", "Объект на столе.");
        Run("click Rules");
        Assert.True(Get<SpriteRenderer>("RulesSheet").enabled);
        Assert.False(Get<SpriteRenderer>("Rules").enabled);
    }

    [Fact]
    public void MemoryGameIsRepeatedGrowsReplaysAfterAMistakeAndEndsWhenAttemptsRunOut()
    {
        Run("click Intro");
        int mark = ReachStage("MemoryGame");
        // mark is where this stage's line begins, so only this stage's notes count; while a color
        // is lit, its sprite is named e.g. blue_lit.
        WaitFor(() => Notes(mark).Count == 1);
        string lit = Notes(mark)[0];
        Assert.Equal(lit.ToLowerInvariant() + "_lit", Get<SpriteRenderer>(lit).sprite.name);
        List<string> first = Flashed(mark, 1);

        mark = Output.Length;
        // The press sounds its own note, so three notes follow it: the press and the two-step
        // replay. Skip(1) drops the press, and the grown sequence must start with the old step.
        Run("click " + first[0]);
        List<string> second = Flashed(mark, 3).Skip(1).ToList();
        Assert.Equal(first[0], second[0]);

        string wrong = Colored.First(c => c != second[0]);
        mark = Output.Length;
        Run("click " + wrong);
        Assert.Contains("[GameManager] Ошибка! Осталось попыток: 1", Output);
        Assert.Equal(second, Flashed(mark, 3).Skip(1).ToList());

        Run("click " + wrong);
        Assert.Contains("Игра окончена! Ваш счет: 1", Output);
        ReachStage("QuestGame");
    }

    [Fact]
    public void QuizCountsRightAndWrongAnswersAndRReplaysTheQuestion()
    {
        Run("click Intro");
        LoseMemoryGame();
        int mark = ReachStage("QuestGame");

        AnswerQuestion(ref mark, true);
        Assert.Contains("[QuestManager] Верно! Правильных: 1, Ошибок: 0", Output);

        // The question is found again from the same mark; R, pressed once the question has played,
        // sounds it a second time. The \b keeps e.g. question_1 from also matching question_10.
        int question = WaitForQuestion(mark);
        Run("wait 1.6", "key R");
        Assert.Equal(2, Regex.Matches(Output.Substring(mark), @"\[audio\] question_" + question + @"\b").Count);
        AnswerQuestion(ref mark, false);
        Assert.Contains("[QuestManager] Ошибка. Правильных: 1, Ошибок: 1", Output);

        for (int i = 0; i < 3; i++)
        {
            AnswerQuestion(ref mark, true);
        }
        ReachStage("DespawnBlue");
        Assert.Contains("[QuestManager] Игра окончена! Правильных: 4, Ошибок: 1", Output);
    }

    [Fact]
    public void FinalGameSucceedsOnAPressThatFitsTheRuleAndCountsAnErrorOtherwise()
    {
        // The logged errors are the quiz misses plus one when the final press fails: 0 + 0 here, 0
        // + 1 after the restart, and 2 + 1 = 3 in the bad-ending tests; the lost memory game adds
        // none.
        PlayToFinalGame(0);
        PressFinal(true);
        Assert.Contains("Успех: True", Output);
        Assert.Contains("[MainGameManager] Ошибок 0 <= 2", Output);

        start = Output.Length;
        Runner.Start(Scenes.Game);
        PlayToFinalGame(0);
        PressFinal(false);
        Assert.Contains("Успех: False", Output);
        Assert.Contains("[MainGameManager] Ошибок 1 <= 2", Output);
        Run("wait 15");
        // Fifteen seconds after the failed press there is still only one final result in this run,
        // so the clock running out does not end the game again.
        Assert.Single(Regex.Matches(Output.Substring(start), @"\[FinalGame\]"));
    }

    [Fact]
    public void FinalGameLeftAloneEndsAsAFailureWhenTheClockRunsOut()
    {
        PlayToFinalGame(2);
        Clock clock = Get<Clock>("Clock");
        WaitFor(() => clock.IsRunning);
        // About 10 s remain 50 s after the clock starts. The == 3.5 wait needs TimeLeft to hit
        // that value exactly on some frame, as the theory test's pressAt waits also do.
        Run("wait 50");
        Assert.InRange(clock.TimeLeft, 9.5f, 10.5f);
        WaitFor(() => clock.TimeLeft == 3.5f);
        Assert.Equal("digit_half_3", Get<SpriteRenderer>("ClockDigit3").sprite.name);
        Assert.Equal("digit_half_5", Get<SpriteRenderer>("ClockDigit2").sprite.name);
        WaitFor(() => SceneManager.GetActiveScene().name == Scenes.BadEnding, 30f);
        Assert.Single(Regex.Matches(Output, @"\[FinalGame\] Правило: \w+, Успех: False, timeLeft: 0\.00"));
        Assert.Contains("[MainGameManager] Ошибок 3 > 2 → плохая концовка", Output);
    }

    [Fact]
    public void ErrorsOverTheThresholdLoadTheBadEnding()
    {
        PlayToFinalGame(2);
        PressFinal(false);
        Assert.Contains("[MainGameManager] Ошибок 3 > 2 → плохая концовка", Output);
        Assert.Contains("[audio] bad_ending", Output);
        Run("wait 1");
        // The bad ending is logged and sounded at once, but the scene loads later.
        Assert.Equal(Scenes.Game, SceneManager.GetActiveScene().name);

        WaitFor(() => SceneManager.GetActiveScene().name == Scenes.BadEnding);
        Run("wait 0.1");
        Assert.True(EndingsTracker.IsUnlocked(EndingsTracker.BAD_ENDING));
        Assert.DoesNotContain("Этап 19/22", Output);
    }

    [Fact]
    public void ErrorsAtTheThresholdEndWithThePcThatLoadsTheGoodEnding()
    {
        PlayToFinalGame(2);
        PressFinal(true);
        Assert.Contains("[MainGameManager] Ошибок 2 <= 2 → продолжаем", Output);

        Image fade = Get<Image>("Fader2");
        WaitFor(() => fade.enabled && fade.color.a == 1f);
        Run("wait 0.1");
        Assert.False(Get<SpriteRenderer>("Lamp").enabled);
        WaitFor(() => !fade.enabled);

        WaitFor(() => Output.Contains("[MainGameManager] Все этапы завершены."));
        Assert.Equal(new Vector2(0f, -0.5f), (Vector2)Named("PC").transform.position);
        Run("click PC", "wait 0.5");
        Assert.Equal(Scenes.GoodEnding, SceneManager.GetActiveScene().name);
        Assert.True(EndingsTracker.IsUnlocked(EndingsTracker.GOOD_ENDING));
    }

    // ───────── the rules the jobs rest on ─────────

    [Fact]
    public void PropDraggedAboveTheTableStopsInsideItsPaddedTopCorner()
    {
        Run("click Intro");
        Reach("Blue", "Объект на столе.");
        Run("drag Blue -1.5 5");
        // Above the table the prop stops at y = 1.85, and x is held in too: -1.925 here against
        // -3.35 at y = -1 in the side drop, so the allowed width is narrower at the top.
        Vector3 dropped = Named("Blue").transform.position;
        Assert.Equal(-1.925f, dropped.x, 3);
        Assert.Equal(1.85f, dropped.y, 3);
    }

    [Fact]
    public void MemoryGameEndsAfterTheEighthStepIsRepeated()
    {
        Run("click Intro");
        int mark = ReachStage("MemoryGame");
        // mark is moved only after a round's presses, so each round counts just its own flashes,
        // e.g. three notes in round 3; after round 8 the game ends with score 7.
        for (int round = 1; round <= 8; round++)
        {
            foreach (string button in Flashed(mark, round))
            {
                Run("click " + button);
            }
            mark = Output.Length;
        }
        Assert.Contains("Игра окончена! Ваш счет: 7", Output);
        ReachStage("QuestGame");
    }

    /// <summary>
    /// The cases show that the rule turns on the text as well as the color: Blue with no text
    /// passes at 4, and with its text passes at 7.5 but not 8; Red with no text passes at 20 but
    /// not 20.5.
    /// </summary>
    [Theory]
    [InlineData(ButtonColor.Blue, "ЖДИ", 7.5f, true)]
    [InlineData(ButtonColor.Blue, "ЖДИ", 8f, false)]
    [InlineData(ButtonColor.Orange, "НЕ НАЖИМАЙ", 2f, true)]
    [InlineData(ButtonColor.Red, "", 20f, true)]
    [InlineData(ButtonColor.Red, "", 20.5f, false)]
    [InlineData(ButtonColor.Green, "", 4.5f, true)]
    [InlineData(ButtonColor.Blue, "", 4f, true)]
    public void FinalGameRuleFollowsTheColorAndItsText(ButtonColor color, string text, float pressAt, bool success)
    {
        Run("call FinalButton SpawnButton", "wait 2");
        FinalGameManager game = Get<FinalGameManager>("Sequence");
        FinalButton button = Get<FinalButton>("FinalButton");
        Clock clock = Get<Clock>("Clock");
        // result stays null if OnGameFinished never fires, which fails the assertion whatever
        // success is.
        bool? result = null;
        game.OnGameFinished += r => result = r;

        game.StartGame();
        button.SetColor(color);
        button.SetText(text);
        WaitFor(() => clock.IsRunning && clock.TimeLeft == pressAt);
        Run("click FinalButton");
        Assert.Equal(success, result);
    }

    // ───────── helpers ─────────

    private void WaitFor(Func<bool> done, float seconds = 90f)
    {
        // The condition is checked before each frame, so one that is already true ticks nothing.
        // The limit is seconds × Engine.FramesPerSecond frames, and a timeout fails with the last
        // 2000 characters of output as its message.
        for (int i = 0; i < seconds * Engine.FramesPerSecond && !done(); i++)
        {
            Engine.Tick();
        }
        Assert.True(done(), Output.Substring(Math.Max(0, Output.Length - 2000)));
    }

    /// <summary>Waits for the stage to start; returns where its log line begins in the output.</summary>
    private int ReachStage(string type)
    {
        // The stage name must be followed by the line end, so a type like Quest would not match a
        // QuestGame line; the search begins at start, which skips earlier runs.
        Regex line = new Regex(@"\[MainGameManager\] Этап \d+/\d+: " + type + @"\r?\n");
        WaitFor(() => line.IsMatch(Output, start));
        return line.Match(Output, start).Index;
    }

    private void Reach(string prop, string message)
    {
        WaitFor(() => Output.Contains(":" + prop + "] " + message));
    }

    /// <summary>Which colored props sounded their note since `from` (a flash, or a press in the memory game).</summary>
    private List<string> Notes(int from)
    {
        // The name after note_ gets an upper-case first letter, so note_blue becomes Blue, the
        // spelling that Colored and the prop objects use.
        return Regex.Matches(Output.Substring(from), @"\[audio\] note_(\w+)")
            .Select(m => char.ToUpperInvariant(m.Groups[1].Value[0]) + m.Groups[1].Value.Substring(1)).ToList();
    }

    /// <summary>Waits until `count` notes have sounded since `from` and the playback is over.</summary>
    private List<string> Flashed(int from, int count)
    {
        WaitFor(() => Notes(from).Count >= count);
        Run("wait 0.7");
        return Notes(from);
    }

    private void LoseMemoryGame()
    {
        int mark = ReachStage("MemoryGame");
        string wrong = Colored.First(c => c != Flashed(mark, 1)[0]);
        mark = Output.Length;
        Run("click " + wrong);
        // The second miss waits for two notes after the first: that press's own note plus the
        // one-step replay.
        Flashed(mark, 2);
        Run("click " + wrong);
    }

    private int WaitForQuestion(int from)
    {
        Regex question = new Regex(@"\[audio\] question_(\d+)");
        WaitFor(() => question.IsMatch(Output.Substring(from)));
        return int.Parse(question.Match(Output.Substring(from)).Groups[1].Value);
    }

    /// <summary>Waits for the next question since `mark`, lets it play out, and answers it.</summary>
    private void AnswerQuestion(ref int mark, bool right)
    {
        // The audio numbers questions from 1, while Scenes.QuizAnswer takes one less; mark is
        // moved just before the click, so the next WaitForQuestion sees only later questions.
        int answer = Scenes.QuizAnswer(WaitForQuestion(mark) - 1);
        Run("wait 1.6");
        mark = Output.Length;
        Run("click " + Colored[right ? answer : (answer + 1) % 4]);
    }

    private void PlayToFinalGame(int wrongAnswers)
    {
        Run("click Intro");
        LoseMemoryGame();
        int mark = ReachStage("QuestGame");
        for (int i = 0; i < 5; i++)
        {
            AnswerQuestion(ref mark, i >= wrongAnswers);
        }
        ReachStage("FinalGame");
    }

    /// <summary>Presses the final button once the clock fits its color's rule, or at once when it must not fit.</summary>
    private void PressFinal(bool fitting)
    {
        FinalButton button = Get<FinalButton>("FinalButton");
        Clock clock = Get<Clock>("Clock");
        WaitFor(() => clock.IsRunning);
        if (fitting)
        {
            // Each color's window is [low, low + 1) seconds left: Blue 7, Orange 2, Red 10 and any
            // other color 4.
            float low = button.ColorType == ButtonColor.Blue ? 7f : button.ColorType == ButtonColor.Orange ? 2f
                : button.ColorType == ButtonColor.Red ? 10f : 4f;
            WaitFor(() => clock.TimeLeft >= low && clock.TimeLeft < low + 1f);
        }
        Run("click FinalButton");
    }
}
