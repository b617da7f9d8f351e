/*
 * Exercises the panel that nudges the Env object's position, rotation and scale, driven by press,
 * hold, hand and qr commands. The tests check the world transform after each step, the value text
 * on the panel, the JSON saved per mode in the session's storage, and the reload of that file
 * after a restart. They also cover the switch between coarse and fine steps, hiding the model,
 * when held buttons repeat, and when the hand menu shows the panel.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class EnvMoveTests
{
    [Fact]
    public void PanelMovesEnvAndTheOffsetsComeBackOnTheNextStart()
    {
        using var s = new Session();
        s.Do("press Offline", "press ModelBtn2", "hand up", "press MoveXValueAdd", "wait 2");
        Transform env = s.Find("Env").transform;
        // One press adds 0.01 to the starting x of 1.5.
        Assert.Equal(1.51f, env.position.x, 4);
        Assert.Equal("1.51", Session.TextOf(s.Find("MoveXValue").transform));
        s.Do("hold MoveYValueAdd 1");
        // The first step at once, then one every 0.04 s from 0.5 s until the release.
        Assert.InRange(env.position.y, -1.5f + 0.13f - 1e-4f, -1.5f + 0.14f + 1e-4f);
        s.Do("press RotYValueSub", "press ScaleZValueAdd");
        // One press turns Env by -0.01 degrees from a yaw of 180 and adds 0.01 to its z scale of
        // 1.
        Assert.Equal(179.99f, env.eulerAngles.y, 3);
        Assert.Equal(1.01f, env.localScale.z, 4);
        s.Do("press Return");
        // The file stores values times 10000, so 1.51 is saved as 15100.
        Assert.Contains("\"posx\":15100", File.ReadAllText(Path.Combine(s.Storage, "OfflineEnvMoveData.json")));

        // Restart keeps the same storage, so the saved offset comes back when model 2 is opened
        // again.
        s.Restart();
        s.Do("press Offline", "press ModelBtn2");
        Assert.Equal(1.51f, s.Find("Env").transform.position.x, 4);
    }

    [Fact]
    public void SetPosSwitchesTheStepAndHideTogglesTheModel()
    {
        using var s = new Session();
        // After one SetPos press a step is 0.1 (1.5 to 1.6). A second press goes back to 0.01 (1.6
        // to 1.61).
        s.Do("press Offline", "press ModelBtn2", "press SetPos", "press MoveXValueAdd");
        Assert.Equal("设备微调", Session.TextOf(s.Find("SetPosText").transform));
        Assert.Equal(1.6f, s.Find("Env").transform.position.x, 4);
        s.Do("press SetPos", "press MoveXValueAdd");
        Assert.Equal("设备粗调", Session.TextOf(s.Find("SetPosText").transform));
        Assert.Equal(1.61f, s.Find("Env").transform.position.x, 4);
        s.Do("press Hide");
        Assert.False(s.Shown("model2"));
        Assert.Equal("显示设备", Session.TextOf(s.Find("HideText").transform));
        s.Do("press Hide");
        Assert.True(s.Shown("model2"));
        Assert.Equal("隐藏设备", Session.TextOf(s.Find("HideText").transform));
    }

    [Fact]
    public void HeldButtonsRepeatNeitherWhileEnvIsHiddenNorWithoutAMode()
    {
        using var s = new Session();
        var envMove = s.Component<EnvMoveSceneComponent>();
        s.Do("hold MoveXValueAdd 1");
        // Each value is one step of 100 above its start: 0 without a mode, and 15000 once Offline
        // is chosen. The press itself lands, but nothing repeats during the held second.
        Assert.Equal(100, envMove.envMoveDataList[0].posx);
        s.Do("press Offline", "hold MoveXValueAdd 1");
        Assert.False(s.Shown("Env"));
        Assert.Equal(15100, envMove.envMoveDataList[0].posx);
    }

    [Fact]
    public void EachModeUsesItsOwnFileOrItsDefaults()
    {
        using var s = new Session();
        s.Do("press Offline", "press ModelBtn1", "press MoveXValueAdd", "press Return", "press Return");
        string offline = File.ReadAllText(Path.Combine(s.Storage, "OfflineEnvMoveData.json"));
        // A code at the origin with no turn leaves Env at the in-kind offset, which is saved as
        // posx 2700. The offline file, written by the first two Returns, must stay unchanged.
        s.Do("press InKind", "press ModelBtn1", "qr station-1 0 0 0 0", "wait 1");
        Assert.Equal(new Vector3(0.27f, 1.28f, -0.28f), s.Find("Env").transform.localPosition);
        s.Do("press Return", "press Return");
        Assert.Contains("\"posx\":2700", File.ReadAllText(Path.Combine(s.Storage, "InKindEnvMoveData.json")));
        Assert.Equal(offline, File.ReadAllText(Path.Combine(s.Storage, "OfflineEnvMoveData.json")));
    }

    [Fact]
    public void HandMenuShowsThePanelOnlyWhileEnvIsShown()
    {
        using var s = new Session();
        // Before a mode is chosen Env is hidden, and a raised hand does not bring up the panel.
        // After InKind it does, and losing the hand hides it again.
        s.Do("hand up");
        Assert.False(s.Shown("EnvMove"));
        s.Do("hand lost", "press InKind", "hand up");
        Assert.True(s.Shown("EnvMove"));
        s.Do("hand lost");
        Assert.False(s.Shown("EnvMove"));
    }
}
