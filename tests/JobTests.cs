/*
 * End-to-end tests that restart the game through Play with a seed and feed it scripted mouse,
 * click, key, button and wait commands. Each test then checks two things: the lines the host
 * prints, such as scene, sound and error messages, and the live objects found afterwards, such as
 * image alphas, monk sprites, the cursor and camera angles. Tests that check two cases call Menu
 * or Main again in between to restart the host. The waits are chosen to land just before or just
 * after the fades and delays under test.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;
using Object = UnityEngine.Object;

public class JobTests {
    [Fact]
    public void J1_MenuIntroFadesBlackThenTitleThenButtonsAndCandlesFlicker() {
        Menu(1);
        Assert.Equal(1, Image("Black").color.a);
        // At 3.1 seconds the fade from black is done, so Black is off, while Title has barely
        // begun to appear and Start has not begun.
        Run("wait 3.1");
        Assert.False(Image("Black").enabled);
        Assert.True(Image("Title").color.a < 0.2f && Image("Start").color.a == 0);
        float low = 1, high = 0;
        // Forty samples 0.1 seconds apart cover four seconds, enough to see both ends of the
        // candle flicker, which the ranges pin near 0.5 and 1.
        for (int i = 0; i < 40; i++) {
            Run("wait 0.1");
            low = System.Math.Min(low, Image("Candles").color.a);
            high = System.Math.Max(high, Image("Candles").color.a);
        }
        Assert.InRange(low, 0.5f, 0.55f);
        Assert.InRange(high, 0.95f, 1);
        Assert.InRange(Image("Title").color.a, 0.95f, 1);
        Assert.InRange(Image("Start").color.a, 0.95f, 1);
        // About Button settles at roughly half alpha, unlike Title and Start, which reach full.
        Assert.InRange(Image("About Button").color.a, 0.5f, 0.6f);
    }

    [Fact]
    public void J2_StartButtonFadesToBlackThenLoadsMain() {
        Menu(1);
        // A click on Start one second in, before the buttons have faded in, must not load Main
        // even two seconds later.
        Assert.DoesNotContain("scene: Main", Run("wait 1", "button Start", "wait 2"));
        Run("wait 4", "button Start");
        Assert.True(Image("Black").enabled);
        // Right after the click, Black is on but nearly transparent; Main loads only after the
        // next second.
        Assert.InRange(Image("Black").color.a, 0.01f, 0.1f);
        Assert.Contains("scene: Main", Run("wait 1"));
        Assert.NotNull(Object.FindObjectOfType<Game>());
    }

    [Fact]
    public void J3_AboutShowsOverDimmedBlackAndClosesAfterEightSecondsOrOnClick() {
        Menu(1);
        // About is opened at 7 seconds. Two seconds later it is fully shown, and Black sits at 0.7
        // as a dim backdrop rather than full black.
        Run("wait 7", "button About Button", "wait 2");
        Assert.True(Image("About").enabled);
        Assert.InRange(Image("About").color.a, 0.95f, 1);
        Assert.InRange(Image("Black").color.a, 0.69f, 0.71f);
        // Counted from the click, About is still shown at 10.5 seconds and gone by 12, with the
        // title back at full alpha.
        Run("wait 8.5");
        Assert.True(Image("About").enabled);
        Run("wait 1.5");
        Assert.False(Image("About").enabled);
        Assert.False(Image("Black").enabled);
        Assert.InRange(Image("Title").color.a, 0.95f, 1);

        Menu(1);
        // A click while About is shown closes it within 1.1 seconds instead of waiting out its
        // timer.
        Run("wait 7", "button About Button", "wait 2", "click", "wait 1.1");
        Assert.False(Image("About").enabled);
        Assert.InRange(Image("Start").color.a, 0.95f, 1);
    }

    [Fact]
    public void J4_TutorialImagesFadeInOneByOneThenOutOrAtOnceOnSkip() {
        Main();
        // Each tutorial image is opaque before the next starts: Tutorial 1 by 0.9 seconds and
        // Tutorial 2 by 2.9, while the following image is still at zero.
        Run("wait 0.9");
        Assert.InRange(Image("Tutorial 1").color.a, 0.95f, 1);
        Assert.Equal(0, Image("Tutorial 2").color.a);
        Run("wait 2");
        Assert.InRange(Image("Tutorial 2").color.a, 0.95f, 1);
        Assert.Equal(0, Image("Tutorial 3").color.a);
        // By 10.1 seconds all tutorial images and Skip are switched off.
        Run("wait 7.2");
        Assert.False(Image("Tutorial 1").enabled || Image("Tutorial 3").enabled || Image("Skip").enabled);

        Main();
        // Skip does not hide Tutorial 1 at once: it is still on after one second, and by 2.1
        // everything is off, with Tutorial Black faded to near zero.
        Run("button Skip", "wait 1");
        Assert.True(Image("Tutorial 1").enabled);
        Run("wait 1.1");
        Assert.False(Image("Tutorial 1").enabled || Image("Tutorial 2").enabled || Image("Skip").enabled);
        Assert.InRange(Image("Tutorial Black").color.a, 0, 0.05f);
    }

    [Fact]
    public void J5_GameMakesOneAudioManagerThatOutlivesSceneLoads() {
        Main();
        // Space and a 10.1-second wait lead to Menu, and Start leads back to Main; the
        // AudioManager found afterwards must be the same single instance.
        var audio = Assert.Single(Object.FindObjectsOfType<AudioManager>());
        Assert.Contains("scene: Menu", Run("key Space", "wait 10.1"));
        Assert.Contains("scene: Main", Run("wait 7", "button Start", "wait 1.2"));
        Assert.Same(audio, Assert.Single(Object.FindObjectsOfType<AudioManager>()));
    }

    [Fact]
    public void J6_RightStepBowsAndWrongStepFailsAndResetsTheTable() {
        Main();
        // Seed 11's first step is a Lizard in quadrant 0, as Play.Main lists, so this act is
        // right; Poison in quadrant 2 below is wrong.
        var right = Place(Lizard, 0);
        Assert.Contains("sound: GoodBell", right);
        // The monk that gasped at the hovered item is still in that pose; the others bow.
        Assert.Equal(4, Object.FindObjectsOfType<Monk>().Count(m => m.GetComponent<SpriteRenderer>().sprite.name == "Bow"));
        var item = Assert.Single(Object.FindObjectsOfType<Item>());
        // The placed item ends in quadrant 0, which lies at negative world x and z.
        Assert.True(item.transform.position.x < 0 && item.transform.position.z < 0);

        var wrong = Run("wait 1") + Place(Poison, 2);
        Assert.Contains("error: You have failed!", wrong);
        Assert.DoesNotContain("sound: GoodBell", wrong);
        Assert.All(Object.FindObjectsOfType<Monk>(), m => Assert.Equal("Agony", m.GetComponent<SpriteRenderer>().sprite.name));
        Assert.Empty(Object.FindObjectsOfType<Item>());
        Assert.Equal(2, Object.FindObjectsOfType<GameObject>().Count(o => o.name == "Reset Effect(Clone)"));
    }

    [Fact]
    public void J7_PuttingAnItemBackInItsQuadrantIsNoAct() {
        Main();
        Place(Lizard, 0);
        // Picking the item up and dropping it in the same quadrant plays only the pickup sound and
        // is judged neither right nor wrong. Moving it to quadrant 1 instead is judged, and it is
        // wrong at this point of seed 11's ritual.
        var back = Move(0, 0);
        Assert.Contains("sound: pickup", back);
        Assert.DoesNotContain("GoodBell", back);
        Assert.DoesNotContain("error:", back);
        Assert.Contains("error: You have failed!", Move(0, 1));

        // Caught again before it lands, then put down: the one act is judged once.
        Main();
        // The two clicks over quadrant 1 drop the Lizard and grab it again, so only the last drop,
        // in quadrant 0, is judged.
        var caught = Run("mouse " + SpawnAt[Lizard], "click", "mouse " + PutDown[1], "click", "click", "mouse " + PutDown[0], "click", "wait 1");
        Assert.Contains("sound: GoodBell", caught);
        Assert.DoesNotContain("error:", caught);
    }

    [Fact]
    public void J8_CombineReplacesBothItemsAndIsJudged() {
        Main(8);   // Seed 8's ritual: a Salt in quadrant 0, a Lizard in 1, then both combined in 1.
        Place(Salt, 0);
        Place(Lizard, 1);
        // Picks up the Salt in quadrant 0 and uses the "click 1" command on the Lizard in quadrant
        // 1. The single resulting item must carry both types' flags.
        var right = Run("mouse " + ItemIn[0], "click", "mouse " + ItemIn[1], "click 1", "wait 1");
        // A sound from Bell2 to Bell5 goes with the combine, besides the GoodBell for the right
        // step.
        Assert.Matches("sound: Bell[2-5]", right);
        Assert.Contains("sound: GoodBell", right);
        var combined = Assert.Single(Object.FindObjectsOfType<Item>());
        Assert.Equal(Item.GetItemCode(Item.Type.Salt, Item.Type.Lizard), combined.Code);

        Main();
        Place(Lizard, 0);
        // Combining a fresh Salt with the Lizard is wrong for seed 11. The failure clears both
        // items and leaves the player empty-handed with the Open Hand cursor.
        var wrong = Run("mouse " + SpawnAt[Salt], "click", "mouse " + ItemIn[0], "click 1", "wait 0.5");
        Assert.Contains("error: You have failed!", wrong);
        Assert.Empty(Object.FindObjectsOfType<Item>());
        Assert.False(Object.FindObjectOfType<PlayerState>().IsHoldingItem);
        Assert.Equal("Open Hand", Cursor.current.name);
    }

    [Fact]
    public void J9_MonksReactToAHeldItemWhenTheMouseRestsAtMostOncePerInterval() {
        Main();
        // Resting the held Lizard over quadrant 0, a right place for seed 11, makes a monk gasp
        // straight away.
        var good = Run("mouse " + SpawnAt[Lizard], "click", "mouse " + PutDown[0]);
        Assert.Contains("sound: Inhaling Loudly", good);
        Assert.Contains(Object.FindObjectsOfType<Monk>(), m => m.GetComponent<SpriteRenderer>().sprite?.name == "Gasp");
        // A second rest right after brings no further reaction sound, but a rest two seconds later
        // does.
        Assert.DoesNotMatch("sound: (Exhale|Cough|Clear Throat)", Run("mouse " + PutDown[2]));
        Assert.Matches("sound: (Exhale|Cough|Clear Throat)", Run("wait 2", "mouse " + PutDown[3]));
    }

    [Fact]
    public void J10_LastStepCompletesTheRitualWithFiveBowsAFadeAndTheMenu() {
        Main();
        // After skipping the tutorial, the four acts of seed 11's ritual are played in order, with
        // the move as the last.
        Run("button Skip", "wait 2.1");
        Place(Lizard, 0);
        Place(Lizard, 3);
        Place(Salt, 3);
        // Seven seconds after the last step, Tutorial Black is part way to opaque and Menu has not
        // yet loaded; it loads within a further 2.1 seconds.
        var last = Move(0, 1) + Run("wait 7");
        Assert.InRange(Image("Tutorial Black").color.a, 0.75f, 0.9f);
        Assert.DoesNotContain("scene: Menu", last);
        last += Run("wait 2.1");
        Assert.Contains("scene: Menu", last);
        // Six GoodBell lines are counted in the output from the last move through the menu load.
        Assert.Equal(6, Count(last, "sound: GoodBell"));
    }

    [Fact]
    public void J11_DragEndsPastTheDepthLimitOrWhenTooFastAndOffTheTableNoDropIsSent() {
        Main();
        // Moving the mouse down to screen y 700 pushes the held item past the depth limit, which
        // ends the drag; the drop is then judged either way.
        var deep = Run("mouse " + SpawnAt[Lizard], "click", "mouse " + PutDown[0], "mouse 580 700", "wait 1");
        Assert.Matches("GoodBell|You have failed", deep);
        Assert.False(Object.FindObjectOfType<PlayerState>().IsHoldingItem);

        Main();
        // A jump straight to the top-right corner is too fast. The item is left off the table at x
        // below -2.5, and nothing is judged.
        var fast = Run("mouse " + SpawnAt[Lizard], "click", "mouse 1280 0", "wait 1");
        var item = Assert.Single(Object.FindObjectsOfType<Item>());
        Assert.True(item.transform.position.x < -2.5f);
        Assert.DoesNotMatch("GoodBell|You have failed", fast);
    }

    [Fact]
    public void J12_CameraFollowsMouseXCursorShowsTheHandAndSpinnerSpins() {
        Main();
        var camera = Camera.main.transform;
        // The left edge of the screen gives a yaw of 350, ten degrees left, and the right edge at
        // 1280 gives 10; the pitch stays at 45.
        Run("mouse 0 360");
        Assert.Equal(350, camera.rotation.eulerAngles.y, 1);
        Assert.Equal(45, camera.rotation.eulerAngles.x, 1);
        Run("mouse 1280 360");
        Assert.Equal(10, camera.rotation.eulerAngles.y, 1);
        Assert.Equal("Open Hand", Cursor.current.name);
        Run("mouse " + SpawnAt[Lizard], "click");
        Assert.Equal("Closed Hand", Cursor.current.name);

        var spinner = Object.FindObjectOfType<Spinner>().transform;
        float before = spinner.rotation.eulerAngles.z;
        Run("wait 1");
        // The spinner turns 45 degrees about z per second, compared modulo 360.
        Assert.Equal((before + 45) % 360, spinner.rotation.eulerAngles.z, 1);
    }

    [Fact]
    public void J13_SoundsByNameReuseFreeSourcesAndReportUnknownNames() {
        Main();
        Run("wait 2");
        var audio = AudioManager.Instance;
        int sources = Object.FindObjectsOfType<AudioSource>().Length;
        // Two sounds played back to back need at least two sources. After two more seconds, Bell4
        // reuses a free one, so the AudioSource count does not grow.
        var overlapping = Capture(() => {
            audio.Play("Bell2");
            audio.Play("Bell3");
        });
        Assert.Equal("sound: Bell2\nsound: Bell3\n", overlapping.Replace("\r", ""));
        Assert.Equal(System.Math.Max(sources, 2), Object.FindObjectsOfType<AudioSource>().Length);
        Run("wait 2");
        Capture(() => audio.Play("Bell4"));
        Assert.Equal(System.Math.Max(sources, 2), Object.FindObjectsOfType<AudioSource>().Length);
        // An unknown clip name prints an error line; Capture would fail the test on any exception
        // line.
        Assert.Contains("error: Audio clip not found.", Capture(() => audio.Play("Nope")));
    }
}
