/*
 * Exercises the sound manager, the developer cheat calls, the animation helpers and the spiral
 * tween extension in a running game, then checks two sound rules on a bare runner. Music is read
 * from Sound's BgMusic source, and effects from the other AudioSource components on the same
 * object, which act as a pool. Until advances the game one frame at a time and returns the time
 * spent, so fade lengths can be measured. Sleep sets the day first, calls the panel's Sleep
 * directly and confirms only when the panel asks.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Sound, the developer cheats, the animation helpers and the spiral tween,
/// through the start; then the sound rules.
/// </summary>
public class ExtrasTests
{
    const string Hub = "Canvas/BaseScene/";

    static AudioSource Music => Sound.Instance.BgMusic;

    /// <summary>
    /// The first AudioSource is skipped; the rest form the effect pool.
    /// </summary>
    static AudioSource[] Effects => Sound.Instance.GetComponents<AudioSource>().Skip(1).ToArray();

    static GameRunner InGame()
    {
        var g = new GameRunner();
        g.NewGame();
        g.FinishDialogue();
        return g;
    }

    static Transform T(string path) => Engine.Lookup(path).transform;

    /// <summary>Runs frames until the condition holds; returns the seconds waited.</summary>
    static float Until(GameRunner g, System.Func<bool> done)
    {
        float waited = 0;
        // Capped at 20 s, so a condition that never holds still ends the wait; the returned time
        // is then about 20.
        for (; !done() && waited < 20; waited += Engine.FrameLength)
        {
            g.Wait(Engine.FrameLength);
        }
        return waited;
    }

    static void Sleep(GameRunner g, int fromDay)
    {
        // The day set here decides which day the night leads to, and so which music plays.
        g.Data.CurrentDay = fromDay;
        g.Run("call SleepWarningPanel.Sleep");
        if (Engine.Lookup("Canvas_Overlay/SleepWarningPanel/Panel").activeSelf)
        {
            g.Run("click Canvas_Overlay/SleepWarningPanel/Panel/ConfirmButton");
        }
        g.Wait(3);
    }

    [Fact]
    public void Music_MenuHubBattleAndDays_FadeOverTwoSeconds()
    {
        using var g = new GameRunner();
        // After the start, the menu plays its track at full volume.
        g.Wait(5);
        Assert.Equal("GameManager [playing 开场]", g.Show("GameManager"));
        Assert.Equal(1f, Music.volume);

        g.Run("click Canvas/StartGame");
        // A track change fades out over about two seconds, swaps the clip near silence, and fades
        // back in over about two more seconds.
        Until(g, () => Music.volume < 1);
        Assert.InRange(Until(g, () => Music.clip.name == "Eastern"), 1.9f, 2.1f);
        Assert.InRange(Music.volume, 0f, 0.05f);
        g.Wait(1);
        Assert.InRange(Music.volume, 0.3f, 0.95f);
        g.Wait(1.1f);
        Assert.Equal(1f, Music.volume);
        g.FinishDialogue();

        g.Run("call BattleSceneUI.StartBattle 1");
        Assert.InRange(Until(g, () => Music.clip.name == "战斗"), 1.9f, 2.1f);
        // Ending the battle stops the music; closing the screen brings back the hub track at full
        // volume at once.
        g.Run("call BattleSceneUI.EndBattle true");
        Assert.False(Music.isPlaying);
        g.Run("call BattleSceneUI.Close", "wait 0.1");
        Assert.Equal("Eastern", Music.clip.name);
        Assert.Equal(1f, Music.volume);

        // The night from day 4 to 5 plays the opening track; the night from day 6 brings the hub
        // track back.
        Sleep(g, 4);
        Assert.Equal(5, g.Data.CurrentDay);
        Assert.Equal("开场", Music.clip.name);
        Sleep(g, 6);
        Assert.Equal("Eastern", Music.clip.name);

        // An unknown track only logs a message, and the current track keeps playing.
        g.Run("call Sound.PlayBgMusic 无此曲", "wait 0.1");
        Assert.True(g.LogHas("没找到音乐！"));
        Assert.Contains("[playing Eastern", g.Show("GameManager"));
    }

    [Fact]
    public void Effects_FromThePool_PitchTunedWhenAsked()
    {
        using GameRunner g = InGame();
        g.Run($"click {Hub}InventoryButton");
        // Opening the inventory plays its effect at pitch 1.
        Assert.Contains(Effects, s => s.isPlaying && s.clip.name == "打开背包" && s.pitch == 1);
        g.Wait(1.1f);
        // An effect asked to be tuned gets a pitch between 0.9 and 1.1 other than 1; without the
        // request it plays at 1. The waits let each effect finish, so only one source is playing
        // when it is read.
        Sound.Instance.PlayEffect("翻页", true);
        AudioSource tuned = Effects.Single(s => s.isPlaying);
        Assert.InRange(tuned.pitch, 0.9f, 1.1f);
        Assert.NotEqual(1f, tuned.pitch);
        g.Wait(1.2f);
        Sound.Instance.PlayEffect("点击物品");
        Assert.Equal(1f, Effects.Single(s => s.isPlaying).pitch);
    }

    [Fact]
    public void Cheats_EachReachedByCall()
    {
        using GameRunner g = InGame();
        g.Run("call NormalCheat.PlotTest", "wait 1");
        Assert.True(g.Talking);
        g.FinishDialogue();

        // These calls give every miji, 3 Weak, each food and medicine recipe whose itemLevel is
        // not 0, at least one of each food and medicine, K001 up to 2, day 5 from the typed input,
        // and every hub button active.
        g.Run("call NormalCheat.AddAllMiji", "call NormalCheat.AddBuff", "call NormalCheat.GetAllRecipes", "call NormalCheat.GetAllItems",
              "type NormalCheat/itemInput K001", "call NormalCheat.GetItem", "type NormalCheat/dayInput 5", "call NormalCheat.JumpDay", "call NormalCheat.OpenAll");
        var db = DataBaseAccess.Instance;
        Assert.All(db.AllMiji.Keys, id => Assert.Contains(id, g.Data.OwnedMiji));
        Assert.Equal(3, g.Data.Stats.stats[StatType.Weak]);
        Assert.All(db.AllFood.Concat(db.AllMedis), kv => Assert.Equal(kv.Value.itemLevel != 0, g.Data.AcquiredRecipe.Contains(kv.Key)));
        Assert.All(db.AllFood.Keys.Concat(db.AllMedis.Keys), id => Assert.True(g.Data.OwnedItems[id] >= 1));
        Assert.Equal(2, g.Data.OwnedItems["K001"]);
        Assert.Equal(5, g.Data.CurrentDay);
        Assert.All(T("Canvas/BaseScene").Cast<Transform>(), b => Assert.True(b.gameObject.activeSelf));

        // Losing by cheat reaches the start menu within ten seconds.
        g.Run("call NormalCheat.LoseGame", "wait 10");
        Assert.Contains("StartGame [button", g.Show("Canvas"));
    }

    [Fact]
    public void Helpers_Flicker_EndAsAskedThenCallBack()
    {
        using GameRunner g = InGame();
        Image[] images = { g.Get<Image>(Hub + "WuGuanButton"), g.Get<Image>(Hub + "BarButton") };
        Text[] texts = { g.Get<Text>(Hub + "WuGuanButton/Text") };
        GameObject[] gos = { Engine.Lookup(Hub + "DocButton") };
        int done = 0;
        // Each flicker hides its targets at once and calls back within 0.3 s. The flag sets the
        // end state: true ends enabled, false ends disabled or, for a GameObject, inactive.
        AnimationBase.Instance.ObjectFlicker(images, false, () => done++);
        AnimationBase.Instance.ObjectFlicker(texts, true, () => done++);
        AnimationBase.Instance.ObjectFlicker(gos, false, () => done++);
        Assert.False(images[0].enabled);
        Assert.False(texts[0].enabled);
        g.Wait(0.3f);
        Assert.Equal(3, done);
        Assert.All(images, i => Assert.False(i.enabled));
        Assert.True(texts[0].enabled);
        Assert.False(gos[0].activeSelf);
    }

    [Fact]
    public void Helpers_HoneyCombExpandThenFold()
    {
        using GameRunner g = InGame();
        Transform core = T(Hub + "SleepButton");
        // The core sits at (100, 50). The six tiles end in a hexagon around it, 60 degrees apart
        // and running clockwise from the upper right, at d = 50·√3 + 10 ≈ 96.6, each at scale one.
        core.position = new Vector3(100, 50);
        var tiles = new[] { "WuGuanButton", "MiLinButton", "MountButton", "MarketButton", "HanTanButton", "BarButton" }.Select(n => T(Hub + n)).ToList();
        int done = 0;
        AnimationBase.Instance.HoneyCombShapeExpandAnim(core, tiles, 0.3f, 0.1f, 1, true, 10, () => done++);
        g.Wait(1);
        Assert.Equal(1, done);
        float d = 2 * 50 / 2f * 1.73205f + 10;
        Vector2[] slots = { new(d / 2, d / 2 * 1.73205f), new(d, 0), new(d / 2, -d / 2 * 1.73205f), new(-d / 2, -d / 2 * 1.73205f), new(-d, 0), new(-d / 2, d / 2 * 1.73205f) };
        for (int i = 0; i < 6; i++)
        {
            Assert.True(Vector3.Distance(tiles[i].position, core.position + (Vector3)slots[i]) < 0.01f, tiles[i].name);
            Assert.Equal(Vector3.one, tiles[i].localScale);
        }

        // Folding brings every tile back onto the core's position and calls back once.
        AnimationBase.Instance.HoneyCombShapeFoldAnim(core, tiles, 0.3f, 0.1f, true, () => done++);
        g.Wait(1);
        Assert.Equal(2, done);
        Assert.All(tiles, t => Assert.Equal(core.position, t.position));
    }

    [Fact]
    public void Helpers_SlideInOrOut_BothCanvasKinds()
    {
        using GameRunner g = InGame();
        Transform panel = T(Hub + "MarketButton");
        float y = panel.position.y;
        int done = 0;
        // With time scale 0 the slide still ends within 0.6 s. A left slide ends at x = -50 and
        // keeps its y.
        Time.timeScale = 0;
        AnimationBase.Instance.SlideInOrOut(AnimationBase.SlideType.Left, true, panel, 0.5f, () => done++);
        g.Wait(0.6f);
        Assert.Equal(new Vector3(-50, y), panel.position);

        Vector2 canvas = T("Canvas").GetComponent<RectTransform>().sizeDelta;
        panel.parent.position = new Vector3(40, 0);
        float x = panel.localPosition.x;
        // The camera-overlay version works in local space: after the parent moves, an upward slide
        // ends at half the canvas height plus 50, with local x unchanged.
        AnimationBase.Instance.SlideInOrOut_CameraOverlay(AnimationBase.SlideType.Up, true, panel, 0.5f, () => done++);
        g.Wait(0.6f);
        Assert.Equal(canvas.y / 2 + 50, panel.localPosition.y);
        Assert.Equal(x, panel.localPosition.x);
        Assert.Equal(2, done);
    }

    [Fact]
    public void Helpers_ListExpand_EachBelowTheLast()
    {
        using GameRunner g = InGame();
        Transform core = T(Hub + "SleepButton");
        core.position = new Vector3(30, 200);
        var items = new[] { "WuGuanButton", "MiLinButton", "MountButton" }.Select(n => T(Hub + n)).ToList();
        int done = 0;
        // Only the first item is active at the start. After a second all three show at x 30, each
        // 110 below the last: y is 90, -20 and -130.
        AnimationBase.Instance.ListExpand(core, items, 0.6f, true, () => done++, 10);
        Assert.Equal(new[] { true, false, false }, items.Select(t => t.gameObject.activeSelf));
        g.Wait(1);
        Assert.Equal(1, done);
        for (int i = 0; i < 3; i++)
        {
            Assert.True(items[i].gameObject.activeSelf);
            Assert.Equal(30, items[i].position.x, 3);
            Assert.Equal(200 - 110 * (i + 1), items[i].position.y, 3);
        }
    }

    [Fact]
    public void Spiral_OnTransformAndRigidbody()
    {
        using GameRunner g = InGame();
        Transform t = T(Hub + "WuGuanButton");
        Vector3 start = t.localPosition;
        bool done = false;
        // Expanding spiral over one second at speed 10: the radius is about 5 halfway and 10 at
        // the end. Motion stays in the plane across the forward axis, so z is unchanged.
        t.DOSpiral(1, Vector3.forward, SpiralMode.Expand, 10, 10).OnComplete(() => done = true);
        g.Wait(0.5f);
        Assert.InRange(Vector3.Distance(start, t.localPosition), 4.5f, 5.5f);
        g.Wait(0.6f);
        Assert.True(done);
        Assert.Equal(10, Vector3.Distance(start, t.localPosition), 3);
        Assert.Equal(start.z, t.localPosition.z);

        Rigidbody body = Engine.Lookup(Hub + "BarButton").AddComponent<Rigidbody>();
        Vector3 from = body.position;
        // On a Rigidbody with no axis and speed 0 there is no sideways motion; the body ends two
        // units along forward, the depth given.
        body.DOSpiral(1, null, SpiralMode.ExpandAndShrink, 0, 10, 2);
        g.Wait(0.5f);
        Assert.InRange(Vector3.Distance(from + Vector3.forward, body.position), 0.4f, 0.6f);
        g.Wait(0.6f);
        Assert.True(Vector3.Distance(from + Vector3.forward * 2, body.position) < 0.001f);
    }

    [Fact]
    public void Rule_TrackAskedTwiceIsNotRestarted()
    {
        using var g = new GameRunner();
        g.Wait(0.5f);
        AudioClip clip = Music.clip;
        // Asking for the track that is already playing keeps the same clip at full volume, with no
        // fade.
        g.Run("call Sound.PlayBgMusic 开场", "wait 1");
        Assert.Same(clip, Music.clip);
        Assert.Equal(1f, Music.volume);
        Assert.True(Music.isPlaying);
    }

    [Fact]
    public void Rule_SixthEffectWhileFivePlayIsNotPlayed()
    {
        using var g = new GameRunner();
        // Five requests fill the five pool sources, so the sixth is dropped. After 1.1 s they have
        // ended and the same effect plays.
        foreach (string name in new[] { "出战", "防御", "赋能", "翻页", "获得金钱", "购买物品" })
        {
            Sound.Instance.PlayEffect(name);
        }
        Assert.Equal(5, Effects.Count(s => s.isPlaying));
        Assert.DoesNotContain(Effects, s => s.clip?.name == "购买物品");
        g.Wait(1.1f);
        Sound.Instance.PlayEffect("购买物品");
        Assert.Contains(Effects, s => s.isPlaying && s.clip.name == "购买物品");
    }
}
