/*
 * Drives the menu scene through text commands passed to Run, then checks scene objects, audio
 * volume and the captured log Output. Each test starts from a freshly loaded menu, and steps run
 * in order because later waits depend on earlier clicks.
 */
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Session
{
    public MenuTests()
    {
        // xUnit builds a new instance for every test, so each test starts on its own menu load.
        Runner.Start(Scenes.Menu);
    }

    [Fact]
    public void PlayHoversThenFadesOutAndLoadsGame()
    {
        Run("click Play");
        Assert.Equal("play_hover", Get<SpriteRenderer>("Play").sprite.name);
        Assert.Contains("[audio] click", Output);

        // After 0.6 seconds the fade has begun but the scene has not changed; two more seconds
        // load the game and turn the fader off.
        Run("wait 0.6");
        Image fade = Get<Image>("Fader");
        Assert.True(fade.enabled && fade.color.a > 0.3f);
        Assert.Equal(Scenes.Menu, SceneManager.GetActiveScene().name);

        Run("wait 2");
        Assert.Equal(Scenes.Game, SceneManager.GetActiveScene().name);
        Assert.False(Get<Image>("Fader").enabled);
    }

    [Fact]
    public void ExitQuitsAfterItsDelay()
    {
        Assert.True(Run("click Exit"));
        Assert.False(Application.HasQuit);
        // The quit happens only once the delay has passed, and the test expects Run to report
        // false for that wait.
        Assert.False(Run("wait 0.5"));
        Assert.True(Application.HasQuit);
        Assert.Contains("[ExitButton] Выход из игры", Output);
    }

    [Fact]
    public void SettingsClickAndEscapeToggleThePanelAndOpenSetsAState()
    {
        Run("click Settings");
        Assert.True(Named("Volume").activeSelf);
        Assert.False(Named("Title").activeSelf);

        Run("key Escape");
        Assert.False(Named("Volume").activeSelf);
        Assert.True(Named("Title").activeSelf);

        // Opening twice must leave the panel open, so Open sets the state rather than toggling it.
        Run("call Settings Open", "call Settings Open");
        Assert.True(Named("Volume").activeSelf);
        Run("call Settings Close");
        Assert.False(Named("Volume").activeSelf);
    }

    [Fact]
    public void VolumeSliderSetsTheVolumeAndTheNextRunStartsWithIt()
    {
        Assert.Equal(0.8f, AudioListener.volume);
        Run("set Volume 0.3");
        Assert.Equal(0.3f, AudioListener.volume);

        // A second start checks that the slider's volume carries over to both the listener and the
        // slider.
        Runner.Start(Scenes.Menu);
        Assert.Equal(0.3f, AudioListener.volume);
        Assert.Equal(0.3f, Get<Slider>("Volume").value);
    }
}
