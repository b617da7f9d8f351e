/*
 * Runs a fresh Session through scripted commands to check the start screen, the exit confirmation,
 * quitting, and the two operation-mode buttons. Do returns the text printed while its commands
 * ran, so button sounds and the quit message are checked in that text. ViewShown checks which view
 * is open.
 */
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using Xunit;

public class StartAndModeTests
{
    [Fact]
    public void StartOpensModeSelection()
    {
        // The using declaration disposes the session when the test method returns, so no test
        // shares state with another.
        using var s = new Session();
        Assert.True(s.ViewShown<ModelSelect>());
        Assert.False(s.ViewShown<MainMenu>());
    }

    [Fact]
    public void ExitAsksAndCancelReturns()
    {
        using var s = new Session();
        string exit = s.Do("press Exit");
        Assert.Contains("plays MRTK_ButtonPress", exit);
        Assert.Contains("plays MRTK_ButtonUnpress", exit);
        Assert.True(s.ViewShown<ExitSure>());
        Assert.False(s.ViewShown<ModelSelect>());
        s.Do("press Cancel");
        Assert.True(s.ViewShown<ModelSelect>());
        Assert.False(s.ViewShown<ExitSure>());
    }

    [Fact]
    public void SureEndsTheAppAndEndsEveryComponent()
    {
        using var s = new Session();
        // The part's Interactable is fetched before quitting so focus can be raised on it after
        // every component has ended.
        Interactable part = s.Find("device1Part1").GetComponent<Interactable>();
        Assert.Contains("the app has ended", s.Do("press Exit", "press Sure"));
        Assert.True(Application.isQuitting);
        // DeviceToolTipSceneComponent.EndComponent took its hover listeners off the parts.
        part.SetFocus(true);
        // The tooltip stays inactive because focus no longer reaches a listener.
        Assert.False(s.Find("device1Part1ToolTip").activeSelf);
    }

    /// <summary>
    /// Offline keeps Env hidden while InKind shows it, and both leave the ModelSelect object shown
    /// next to MainMenu.
    /// </summary>
    [Theory]
    [InlineData("Offline", OperationModel.Offline, false)]
    [InlineData("InKind", OperationModel.InKind, true)]
    public void ModeButtonSetsModeAndOpensMainMenu(string button, OperationModel mode, bool envShown)
    {
        using var s = new Session();
        s.Do("press " + button);
        Assert.Equal(mode, ModelSelectFrameComponent.Instance.operationModel);
        Assert.True(s.ViewShown<MainMenu>());
        Assert.True(s.Shown("ModelSelect"));
        Assert.Equal(envShown, s.Shown("Env"));
    }

    [Fact]
    public void ReleaseOffTheButtonChangesNothing()
    {
        using var s = new Session();
        // The current length of the printed log is kept so only output produced after the release
        // is searched.
        int mark = s.Printed.Length;
        // ButtonReleased is invoked with no press before it, then half a second of play lets any
        // delayed reaction appear.
        s.Find("Exit").GetComponent<PressableButtonHoloLens2>().ButtonReleased.Invoke();
        s.Player.RunFor(0.5);
        Assert.True(s.ViewShown<ModelSelect>());
        Assert.False(s.ViewShown<ExitSure>());
        Assert.DoesNotContain("MRTK_ButtonUnpress", s.Printed.Substring(mark));
    }
}
