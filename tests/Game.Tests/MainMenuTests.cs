/*
 * Checks the main menu's navigation in the in-kind mode and its hover images. Each screen button
 * hides the menu and the ModelSelect entity while its own view shows, and Return reverses both.
 * Return from the menu itself saves the mode's Env file and clears the mode.
 */
using System;
using System.IO;
using Xunit;

public class MainMenuTests
{
    [Fact]
    public void MenuOpensEachScreenAndReturnSavesAndResetsTheMode()
    {
        using var s = new Session();
        s.Do("press InKind");
        // Operation1 and Operation2 open the two video views, and SystemSetting opens the settings
        // view.
        foreach (var (button, view) in new[] { ("Operation1", typeof(DistillationVideo)), ("Operation2", typeof(ExtractVideo)), ("SystemSetting", typeof(SystemSetting)) })
        {
            s.Do("press " + button);
            Assert.True(s.ViewShown(view));
            Assert.False(s.ViewShown<MainMenu>());
            Assert.False(s.Shown("ModelSelect"));
            s.Do("press Return");
            Assert.False(s.ViewShown(view));
            Assert.True(s.ViewShown<MainMenu>());
            Assert.True(s.Shown("ModelSelect"));
        }
        // Leaving the menu goes back to the ModelSelect view, with the ModelSelect entity and Env
        // both hidden.
        s.Do("press Return");
        Assert.True(File.Exists(Path.Combine(s.Storage, "InKindEnvMoveData.json")));
        Assert.Equal(OperationModel.None, ModelSelectFrameComponent.Instance.operationModel);
        Assert.True(s.ViewShown<ModelSelect>());
        Assert.False(s.Shown("Env"));
        Assert.False(s.Shown("ModelSelect"));
    }

    [Fact]
    public void HoverSwapsTheSelectImages()
    {
        using var s = new Session();
        // Focus shows the Select image and hides the NoSelect one; unfocus swaps them back.
        s.Do("press Offline", "press SystemSetting", "focus Return");
        Assert.True(s.Find("SystemSetting/ReturnSelect").activeSelf);
        Assert.False(s.Find("SystemSetting/ReturnNoSelect").activeSelf);
        s.Do("unfocus Return");
        Assert.False(s.Find("SystemSetting/ReturnSelect").activeSelf);
        Assert.True(s.Find("SystemSetting/ReturnNoSelect").activeSelf);
    }
}
