/*
 * Checks the run screen that a model button opens: where Env is placed, which model is shown, the
 * pose of the button panel next to it, and the Grid table with its live values. Further tests
 * cover the intro clip toggle and swapping parts to the transparent material. They also check that
 * inner parts turn see-through only while the device runs, that Return resets every toggle and
 * stops the updates, and that live values drift only within their ranges.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class NormalRunTests
{
    /// <summary>
    /// Grid child 0 holds the model's title, and data rows start at child 2.
    /// </summary>
    private static Transform Row(Session s, int index) => s.Find("Grid").transform.GetChild(index);

    /// <summary>
    /// Reads column 3, the live value. Row 1 here means Grid child 2, the first data row. The text
    /// is parsed with the invariant culture because it uses a dot as the decimal separator.
    /// </summary>
    private static float Live(Session s, int row) => float.Parse(Session.TextOf(Row(s, row + 1).GetChild(3)), CultureInfo.InvariantCulture);

    [Fact]
    public void ModelButtonOpensTheRunOfThatModel()
    {
        using var s = new Session();
        s.Do("press Offline", "press ModelBtn3");
        Assert.True(s.ViewShown<NormalRun>());
        Assert.False(s.ViewShown<MainMenu>());
        Transform env = s.Find("Env").transform;
        Assert.Null(env.parent);
        Assert.Equal(new Vector3(1.5f, -1.5f, 1.5f), env.position);
        // Of model1 to model10, only the chosen model3 is shown.
        for (int i = 1; i <= 10; i++) Assert.Equal(i == 3, s.Shown("model" + i));
        Transform operation = s.Find("DeviceOperation").transform;
        Assert.Equal("EnvOperationCanvas", operation.parent.name);
        Transform model = s.Find("model3").transform, btnParent = operation.Find("BtnParent");
        // The panel sits 0.5 above the model and 0.2 further along world z, and it is turned 30
        // degrees further around y.
        Assert.Equal(model.position + new Vector3(0, 0.5f, 0.2f), btnParent.position);
        Assert.Equal(model.eulerAngles.y + 30, btnParent.eulerAngles.y, 3);
        Assert.Equal("设备3", Session.TextOf(Row(s, 0)));
        // The null skips column 3, the live value, which changes from run to run.
        string[] row = { "1", "压力", "12500.50", null, "Pa" };
        for (int c = 0; c < 5; c++)
            if (row[c] != null) Assert.Equal(row[c], Session.TextOf(Row(s, 2).GetChild(c)));

        s.Do("press Return");
        Assert.True(s.ViewShown<MainMenu>());
        Assert.True(s.Shown("ModelSelect"));
        Assert.False(s.Shown("model3"));
        Assert.False(s.Shown("tx3"));
        Assert.False(s.ViewShown<DeviceOperation>());
        Assert.True(File.Exists(Path.Combine(s.Storage, "OfflineEnvMoveData.json")));
        // After Return the live values must freeze: ten seconds later each of the six rows still
        // shows the same value.
        var values = new List<float>();
        for (int r = 1; r <= 6; r++) values.Add(Live(s, r));
        s.Do("wait 10");
        for (int r = 1; r <= 6; r++) Assert.Equal(values[r - 1], Live(s, r));

        s.Do("press ModelBtn1");
        Assert.Equal("设备1", Session.TextOf(Row(s, 0)));
        // Model 1 has three data rows, children 2 to 4, so children 5 to 7 are hidden.
        for (int r = 2; r < 8; r++) Assert.Equal(r < 5, Row(s, r).gameObject.activeSelf);
    }

    [Fact]
    public void IntroToggleStartsAndStopsTheModelsClip()
    {
        using var s = new Session();
        s.Do("press Offline", "press ModelBtn3");
        Assert.Contains("TipAndDialogAudio plays intro3", s.Do("press Intro"));
        Assert.True(s.Find("IntroSelect").activeSelf);
        Assert.Contains("TipAndDialogAudio stopped intro3", s.Do("press Intro"));
        Assert.True(s.Find("IntroUnSelect").activeSelf);
        Assert.False(s.Find("IntroSelect").activeSelf);
    }

    [Fact]
    public void ShowDeviceSwapsEachPartToTheTransparentMaterialAndBack()
    {
        using var s = new Session();
        s.Do("press Offline", "press ModelBtn3");
        var part = s.Find("device3Part1").GetComponent<MeshRenderer>();
        // The renderer starts on its own material instance, and after the second press that same
        // object must be back.
        Material own = part.sharedMaterial;
        s.Do("press ShowDevice");
        Assert.Equal("transparentMaterial", part.sharedMaterial.name);
        Assert.Equal("transparentMaterial", s.Find("device3Part2").GetComponent<MeshRenderer>().sharedMaterial.name);
        Assert.False(s.Shown("device3Shell"));
        Assert.Equal("显示设备", Session.TextOf(s.Find("ShowDeviceLabel").transform));
        s.Do("press ShowDevice");
        Assert.Same(own, part.sharedMaterial);
        Assert.Equal("device3Material (Instance)", own.name);
        Assert.True(s.Shown("device3Shell"));
        Assert.Equal("显示内构", Session.TextOf(s.Find("ShowDeviceLabel").transform));
    }

    [Fact]
    public void InnerPartsTurnTransparentOnlyWhileSeeThroughAndRunning()
    {
        using var s = new Session();
        s.Do("press Offline", "press ModelBtn3", "press DeviceRun");
        Material inner = s.Find("device3Inner").GetComponent<MeshRenderer>().sharedMaterial;
        Assert.True(s.Shown("effect3"));
        Assert.Equal("停止运行", Session.TextOf(s.Find("DeviceRunLabel").transform));
        // Running shows the effect but leaves the inner material opaque: alpha 1 and render queue
        // -1, which means the shader's own queue.
        Assert.Equal(1f, inner.color.a);
        Assert.Equal(-1, inner.renderQueue);
        s.Do("press ShowDevice");
        // With see-through on while running, the inner material drops to 0.4 alpha. It is drawn in
        // the transparent queue 3000, without depth writes, blended with OneMinusSrcAlpha (10) on
        // premultiplied alpha.
        Assert.Equal(0.4f, inner.color.a);
        Assert.Equal(3000, inner.renderQueue);
        Assert.Equal(0, inner.GetInt("_ZWrite"));
        Assert.Equal(10, inner.GetInt("_DstBlend"));
        Assert.True(inner.IsKeywordEnabled("_ALPHAPREMULTIPLY_ON"));
        // Stopping the run restores the opaque state even though see-through is still on.
        s.Do("press DeviceRun");
        Assert.False(s.Shown("effect3"));
        Assert.Equal(1f, inner.color.a);
        Assert.Equal(-1, inner.renderQueue);
        Assert.Equal(1, inner.GetInt("_ZWrite"));
        Assert.False(inner.IsKeywordEnabled("_ALPHAPREMULTIPLY_ON"));
    }

    [Fact]
    public void ReturnResetsEveryToggle()
    {
        using var s = new Session();
        s.Do("press Offline", "press ModelBtn3", "press Intro", "press ShowDevice", "press DeviceRun");
        // Return stops the clip and resets both the run and the see-through state. Reopening
        // leaves the intro off, so the next press starts the clip again.
        Assert.Contains("stopped intro3", s.Do("press Return"));
        Assert.False(s.Shown("effect3"));
        Assert.True(s.Shown("device3Shell"));
        Assert.Equal(1f, s.Find("device3Inner").GetComponent<MeshRenderer>().sharedMaterial.color.a);
        Assert.Equal("显示内构", Session.TextOf(s.Find("DeviceOperation/BtnParent/ShowDeviceBtn/ShowDeviceLabel").transform));
        Assert.Equal("设备运行", Session.TextOf(s.Find("DeviceOperation/BtnParent/DeviceRunBtn/DeviceRunLabel").transform));
        s.Do("press ModelBtn3");
        Assert.True(s.Find("IntroUnSelect").activeSelf);
        Assert.Contains("plays intro3", s.Do("press Intro"));
    }

    [Fact]
    public void LiveValuesStayWithinTheirDriftRanges()
    {
        using var s = new Session();
        s.Do("press Offline", "press ModelBtn3");
        // Per row: the first value's range (SetRunData), then the range of later values (AddTaskToText).
        float[,] ranges =
        {
            { 12501.5f, 12598.5f, 12501.5f, 12598.5f },
            { 1201.5f, 1298.5f, 1231.5f, 1238.5f },
            { 251f, 258f, 247.5f, 252.5f },
            { 11.8f, 18.8f, 12.8f, 13.7f },
            { 3f, 3.99f, 3f, 3.99f },
            { 51.2f, 58.2f, 56.2f, 57.1f },
        };
        var first = new float[6];
        for (int r = 0; r < 6; r++)
        {
            first[r] = Live(s, r + 1);
            // The 0.005 margin covers the rounding of the shown text to two decimals.
            Assert.InRange(first[r], ranges[r, 0] - 0.005f, ranges[r, 1] + 0.005f);
        }
        var changed = new bool[6];
        // Sixty half-second steps give 30 s of updates.
        for (int tick = 0; tick < 60; tick++)
        {
            s.Player.RunFor(0.5);
            for (int r = 0; r < 6; r++)
            {
                float value = Live(s, r + 1);
                // A value still equal to its first and not yet changed is skipped, because the
                // first value may fall outside the narrower later range. Row 2 is an example: its
                // first value lies in 1201.5 to 1298.5, later ones in 1231.5 to 1238.5.
                if (value == first[r] && !changed[r]) continue;
                changed[r] = true;
                Assert.InRange(value, ranges[r, 2] - 0.005f, ranges[r, 3] + 0.005f);
            }
        }
        // Every row must have changed at least once in those 30 s.
        Assert.All(changed, Assert.True);
    }
}
