// GUIDE job 18, the scripts and game-layer calls with no caller in the game: each on the fewest
// GameObjects, stepped through the engine's frames.
using System.Collections.Generic;
using System.Linq;
using Assets.Code.UI;
using Assets.Code.Utils;
using Assets.Vendor.LORVARELLib.Components.Forwarders;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Components;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Dexland.Tests.Rules {
  [Collection("engine")]
  public class GameLayerRulesTests {
    static void near(float expected, float actual) => Assert.InRange(actual, expected - 1e-3f, expected + 1e-3f);
    static void near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, $"{expected} != {actual}");

    static Vector2 screenPoint(Vector3 world) => Camera.main.WorldToScreenPoint(world);

    [Fact]
    public void onMouseDownForwarderPushesOnAPressOnItsCollider() {
      Kit.fresh();
      Kit.camera();
      var go = Kit.go("Target");
      go.transform.position = new Vector3(1, 2, 0);
      go.AddComponent<CircleCollider2D>().radius = 0.5f;
      var presses = 0;
      go.AddComponent<OnMouseDownForwarder>().onMouseDown.subscribe(_ => presses++);
      EngineHost.mouseDown(screenPoint(new Vector3(1.2f, 2, 0)));
      EngineHost.step();
      EngineHost.mouseUp();
      EngineHost.step();
      EngineHost.mouseDown(screenPoint(new Vector3(-1, -2, 0)));
      EngineHost.step();
      Assert.Equal(1, presses);
    }

    class Paint : GradientBase {
      public override void ModifyVertices(List<UIVertex> vertexList) {
        for (var i = 0; i < vertexList.Count; i++) {
          var v = vertexList[i];
          v.position += Vector3.up;
          vertexList[i] = v;
        }
      }
    }

    [Fact]
    public void gradientBaseHandsTheTriangleStreamToModifyVerticesOnlyWhileActive() {
      Kit.fresh();
      var effect = Kit.go("Label").AddComponent<Paint>();
      var tri = new[] { Vector3.zero, Vector3.right, Vector3.up }.Select(p => new UIVertex { position = p }).ToList();
      List<Vector3> mesh(bool enabled) {
        var vh = new VertexHelper();
        vh.AddUIVertexTriangleStream(tri);
        effect.enabled = enabled;
        effect.ModifyMesh(vh);
        var stream = new List<UIVertex>();
        vh.GetUIVertexStream(stream);
        return stream.Select(v => v.position).ToList();
      }
      Assert.Equal(tri.Select(v => v.position), mesh(false));
      var moved = tri.Select(v => v.position + Vector3.up).ToList();
      Assert.Equal(moved, mesh(true)); // in place of the old triangle, not beside it
    }

    [Fact]
    public void replayDropsInPulsesAndHidesAndForwardsClicks() {
      Kit.fresh();
      Kit.camera();
      var go = Kit.go("Replay");
      go.transform.localScale = new Vector3(2, 2, 1);
      go.AddComponent<CircleCollider2D>();
      var r = go.AddComponent<SpriteRenderer>();
      var replay = go.AddComponent<Replay>();
      replay.startScaleMultiplier = 0.5f;
      replay.duration = 0.5f;
      replay.pulseDelay = 0.2f;
      replay.pulseDuration = 0.4f;
      replay.pulseRelativeScale = 1.5f;
      var clicks = 0;
      replay.onClick += () => clicks++;
      EngineHost.step();

      replay.drop();
      Assert.True(replay.visible);
      near(new Vector3(1, 1, 0.5f), go.transform.localScale);
      EngineHost.run(0.25f);
      near(new Vector3(1.5f, 1.5f, 0.75f), go.transform.localScale);
      EngineHost.run(1);
      near(new Vector3(2, 2, 1), go.transform.localScale);

      replay.pulse = true;
      replay.drop();
      EngineHost.run(0.5f + 0.2f + 0.4f);
      near(new Vector3(3, 3, 1.5f), go.transform.localScale);

      replay.hide();
      EngineHost.run(0.25f);
      Assert.True(r.enabled);
      EngineHost.run(0.3f);
      near(new Vector3(1, 1, 0.5f), go.transform.localScale);
      Assert.False(r.enabled);
      Assert.False(replay.visible);

      EngineHost.mouseDown(screenPoint(go.transform.position));
      EngineHost.step();
      Assert.Equal(1, clicks);
      Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void rotateAnimationTurnsByDegreesPerSecondAndResetRestoresTheStart() {
      Kit.fresh();
      var go = Kit.go("Spinner");
      go.transform.localRotation = Quaternion.Euler(0, 0, 10);
      var rot = go.AddComponent<RotateAnimation>();
      rot.rotation = new Vector3(0, 0, 90);
      EngineHost.step(0);
      EngineHost.run(0.5f, 0.05f);
      near(55, go.transform.localEulerAngles.z);
      rot.reset();
      near(10, go.transform.localEulerAngles.z);
    }

    [Fact]
    public void scaleToAspectRatioStretchesYByScreenRatioOverTarget() {
      Kit.fresh();
      EngineHost.setScreen(2000, 1000);
      var go = Kit.go("Background", active: false);
      go.transform.localScale = new Vector3(3, 2, 1);
      var s = go.AddComponent<ScaleToAspectRatio>();
      s.targetRatioWidth = 16;
      s.targetRatioHeight = 9;
      go.SetActive(true);
      EngineHost.step();
      near(new Vector3(3, 2.25f, 1), go.transform.localScale);
    }

    [Fact]
    public void cameraShifterDriftsTowardTheHeldSideAndBackToCentre() {
      Kit.fresh();
      Code.Controls.inverted = false;
      var ps = Kit.player();
      ps.dead = false;
      var go = Kit.go("Camera", active: false);
      var shifter = go.AddComponent(typeof(PlayerState).Assembly.GetType("CameraShifter", true));
      Kit.set(shifter, "offset", 1f);
      Kit.set(shifter, "speed", 2f);
      Kit.set(shifter, "player", ps);
      go.SetActive(true);
      EngineHost.step(0);
      var xs = new List<float>();
      void hold(float seconds) { EngineHost.run(seconds, 0.05f); xs.Add(go.transform.position.x); }
      EngineHost.keyDown(KeyCode.LeftArrow);
      hold(0.25f);
      hold(1);
      EngineHost.keyDown(KeyCode.RightArrow);
      hold(0.25f);
      EngineHost.keyUp(KeyCode.LeftArrow);
      hold(1);
      ps.dead = true;
      hold(0.25f);
      Assert.Equal(new[] { -0.5f, -1, -0.5f, 1, 0.5f }, xs, new Near());
    }

    [Fact]
    public void disableGameSoundFadesOutAndBackToTheLevelBeforeMuting() {
      Kit.fresh();
      AudioListener.volume = 0.8f;
      var disabled = new Subject<bool>();
      LORVARELGame.disableGameSound(disabled);
      disabled.push(true);
      EngineHost.run(0.1f, 0.025f);
      near(0.4f, AudioListener.volume);
      EngineHost.run(0.2f, 0.025f);
      Assert.Equal(0f, AudioListener.volume);
      disabled.push(false);
      EngineHost.run(0.3f, 0.025f);
      near(0.8f, AudioListener.volume);

      // Unmuted half-way through a fade: that fade stops, and the volume goes back to the level before it.
      disabled.push(true);
      EngineHost.run(0.1f, 0.025f);
      disabled.push(false);
      EngineHost.run(0.3f, 0.025f);
      near(0.8f, AudioListener.volume);
      AudioListener.volume = 1;
      Assert.Empty(EngineHost.exceptions);
    }

    [Fact]
    public void disableUIInputShowsTheBlockerWithItsSpinnerWhileSome() {
      Kit.fresh();
      var prefab = EngineHost.prefab("BlockUI");
      var spinner = new GameObject("Spinner");
      spinner.transform.SetParent(prefab.transform, false);
      prefab.AddComponent<LORVARELGameBlockUI>().spinner = spinner.transform;
      EngineHost.registerResource("LORVARELGame BlockUI", prefab);
      var disabled = new Subject<Option<BlockUI>>();
      LORVARELGame.disableUIInput(disabled);
      var block = Assert.Single(EngineHost.allObjects<LORVARELGameBlockUI>());
      string state() => $"{block.gameObject.activeSelf} {block.spinner.gameObject.activeSelf}";
      var seen = new List<string> { state() };
      foreach (var b in new[] { F.some(new BlockUI(true)), F.some(new BlockUI(false)), F.none<BlockUI>() }) {
        disabled.push(b);
        seen.Add(state());
      }
      Assert.Equal(new[] { "False True", "True True", "True False", "False False" }, seen);
    }
  }
}
