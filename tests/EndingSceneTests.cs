/*
 * Plays the ending and dropdown-sample scenes through Session commands and checks their UI text.
 * An ending scene counts itself when it starts, hides its art and ignores the back button for
 * three seconds, then returns to the menu a second after the click.
 */
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class EndingSceneTests : Session
{
    [Fact]
    public void EndingIsCountedThenRevealedWithAWayBackToTheMenu()
    {
        Runner.Start(Scenes.BadEnding);
        Assert.Equal("Концовок: 1/2", Get<TextMeshProUGUI>("Endings").text);
        Assert.False(Get<SpriteRenderer>("Art").enabled);

        Run("click BackToMenu");
        Assert.Equal(Scenes.BadEnding, SceneManager.GetActiveScene().name);

        Run("wait 3");
        Assert.True(Get<SpriteRenderer>("Art").enabled);
        Assert.False(Get<Canvas>("Subtitles").enabled);

        Run("click BackToMenu", "wait 1");
        Assert.Equal(Scenes.Menu, SceneManager.GetActiveScene().name);
        // Going back to the menu counts no ending, so the counter still reads 1/2.
        Assert.Equal("Концовок: 1/2", Get<TextMeshProUGUI>("Endings").text);

        Runner.Start(Scenes.GoodEnding);
        Assert.Equal("Концовок: 2/2", Get<TextMeshProUGUI>("Endings").text);
    }

    [Fact]
    public void DropdownSampleShowsBothValuesOrTheErrorWithNoPick()
    {
        Runner.Start(Scenes.DropdownSample);
        Run("call Sample OnButtonClick");
        Assert.Equal("Error: Please make a selection", Get<TextMeshProUGUI>("Text").text);

        Run("set DropdownWithoutPlaceholder 1", "set DropdownWithPlaceholder 2", "call Sample OnButtonClick");
        Assert.Equal("Selected values:\n1 - 2", Get<TextMeshProUGUI>("Text").text);
    }
}
