using System.Linq;
using UnityEngine;
using Xunit;

public class AnimationTests : Location12Test
{
	static AnimatedSceneObject Clock() { return GameObject.Find("clock").GetComponent<AnimatedSceneObject>(); }
	static string Sprite(string name) { return GameObject.Find(name).GetComponent<SpriteRenderer>().sprite.name; }

	[Fact]
	public void SpriteAnimationsPlaySkipAndComeBack()
	{
		Enter();
		// startAnimation tick: 3 frames at 8 a second.
		Assert.Equal("tick".GetHashPositive(), Clock().GetCurrentAnimation());
		Assert.Equal("f1", Sprite("clock"));
		Main.scene.PlayScenario("waitAnimation clock ring");
		Run("wait 0.6");
		Assert.Equal(1, Clock().GetCurrentFrame());
		Assert.True(Main.scene.IsPlayScenario());
		// ring may be skipped: a click shows its last frame and ends the wait.
		Run("click 100 300", "wait 0.1");
		Assert.Equal(0, Clock().GetCurrentAnimation());
		Assert.Equal("f2", Sprite("clock"));
		Assert.False(Main.scene.IsPlayScenario());
		// next after none is the second animation; swing loops.
		Main.scene.PlayScenario("animation clock next\nanimation bird fly");
		Run("wait 1");
		Assert.Equal("swing".GetHashPositive(), Clock().GetCurrentAnimation());
		Assert.True(Clock().ListenAnimation());
		// The bird moves along its AnimateLine as its 4 frames pass, and stops at the end.
		Assert.Equal(new Vector3(2, 3, 0), GameObject.Find("bird").transform.position);
		Main.scene.PlayScenario("animation bird fly");
		Run("wait 0.2");
		Assert.True(GameObject.Find("bird").transform.position.x < 0.5f);

		// The animation and its frame go with the location's state and come back with it.
		int frame = Clock().GetCurrentFrame();
		Main.instance.LoadLocation("Location01");
		Run("wait 0.5");
		Main.instance.LoadLocation("Location12");
		Assert.Equal("swing".GetHashPositive(), Clock().GetCurrentAnimation());
		Assert.Equal(frame, Clock().GetCurrentFrame());
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void AnimationFramesFollowItsSound()
	{
		Enter();
		Main.scene.PlayScenario("waitAnimation clock creak");
		Run("wait 0.6");
		AudioSource sound = GameObject.Find("clock").GetComponent<AudioSource>();
		Assert.Equal("creak", sound.clip.name);
		Assert.Equal((int)(sound.time * 4), Clock().GetCurrentFrame());
		Assert.True(Main.scene.IsPlayScenario());
		Run("wait 0.6");
		Assert.False(Main.scene.IsPlayScenario());
		Assert.False(Clock().ListenAnimation());
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void SkinsAndCollidersChange()
	{
		Enter();
		Main.scene.PlayScenario("changeSkin vasly SKIN_ARMY\nturn vasly B\nregenerateCollider rock");
		Run("wait 0.1");
		GameObject model = GameObject.Find("vasly/model");
		Animator animator = model.GetComponent<Animator>();
		Assert.Equal("VaslyArmy", animator.runtimeAnimatorController.name);
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("B"));
		Assert.Equal(new Vector3(-0.015f, 1.195f, 0), model.transform.localPosition);
		// The rock's collider is rebuilt from its sprite's outline, then from a bigger sprite.
		PolygonCollider2D collider = GameObject.Find("rock").GetComponent<PolygonCollider2D>();
		Assert.Equal(1, collider.pathCount);
		Assert.Equal(new[] { new Vector2(0.5f, -0.25f), new Vector2(-0.5f, -0.25f), new Vector2(-0.5f, 0.25f), new Vector2(0.5f, 0.25f) }, collider.GetPath(0));
		Main.scene.PlayScenario("animation rock grow\nregenerateCollider rock");
		Run("wait 0.1");
		Assert.Equal(new[] { new Vector2(0.5f, -0.5f), new Vector2(-0.5f, -0.5f), new Vector2(-0.5f, 0.5f), new Vector2(0.5f, 0.5f) }, collider.GetPath(0));

		// The skin is kept in the state and put back when the location is loaded again.
		Main.instance.LoadLocation("Location01");
		Run("wait 0.5");
		Main.instance.LoadLocation("Location12");
		Assert.Equal("VaslyArmy", GameObject.Find("vasly/model").GetComponent<Animator>().runtimeAnimatorController.name);
		Assert.Equal("", Errors.ToString());
	}

	[Fact]
	public void CutSceneRunsItsTimeline()
	{
		Enter();
		AnimatedMULT cut = GameObject.Find("cut").GetComponent<AnimatedMULT>();
		int flag = "CUT_FLAG".GetHashPositive();
		// waitMULT cut: frames 1-2, frames 3-4 looping while petka says CUT_LINE, frame 6, then CUT_LIPS lip-synced
		// on frame 7, then the stop.
		Main.scene.PlayScenario("waitMULT cut");
		Run("wait 0.2");
		// gate is not in the location: it is made as a MULTObject; "Petka" hides the hero petka.
		GameObject gate = GameObject.Find("Things/gate");
		Assert.NotNull(gate.GetComponent<MULTObject>());
		Assert.Equal("f1", gate.GetComponent<SpriteRenderer>().sprite.name);
		Assert.False(Main.scene.GetController("petka").gameObject.activeSelf);
		Assert.True(Main.instance.VariablesFind(flag));
		Run("wait 0.5");
		Assert.Contains("Label: Petka: The door is open.", Drawn());
		Assert.Contains(cut.animatedFrameIndex, new[] { 2, 3 });
		Run("wait 1.6");
		Assert.False(Main.instance.VariablesFind(flag));
		Run("wait 0.4");
		Assert.Contains("Label: Petka: Come in.", Drawn());
		Assert.Equal(6, cut.animatedFrameIndex);
		Run("wait 1");
		// The stop applies the rest: the last frame hides gate.
		Assert.False(Main.scene.IsPlayScenario());
		Assert.Equal(9, cut.animatedFrameIndex);
		Assert.False(gate.activeSelf);
		Assert.Equal("", Problems());
	}

	[Fact]
	public void CutSceneStopsAndLoopsAcrossVisits()
	{
		Enter();
		AnimatedMULT cut = GameObject.Find("cut").GetComponent<AnimatedMULT>();
		// setMULT plays the whole timeline once; stopAnimationMULT with a frame shows that frame.
		Main.scene.PlayScenario("setMULT cut");
		Run("wait 0.3");
		Assert.True(cut.play);
		Main.scene.PlayScenario("stopAnimationMULT cut 5");
		Run("wait 0.1");
		Assert.False(cut.play);
		Assert.Equal(4, cut.animatedFrameIndex);
		Assert.Equal("f1", Sprite("Things/gate"));
		// Without frame-rate playback a range shows its start frame at once.
		cut.noFrameRate = true;
		Main.scene.PlayScenario("setAnimationMULT cut 3 4 0");
		Run("wait 0.1");
		Assert.Equal(2, cut.animatedFrameIndex);
		cut.noFrameRate = false;
		// A looping range is looping again after a visit elsewhere.
		Main.scene.PlayScenario("setAnimationMULT cut 2 4 1");
		Run("wait 0.2");
		Main.instance.LoadLocation("Location01");
		Run("wait 0.5");
		Main.instance.LoadLocation("Location12");
		cut = GameObject.Find("cut").GetComponent<AnimatedMULT>();
		Assert.True(cut.play && cut.looping);
		Assert.Equal("", Errors.ToString());
		// A MULT line for an object that is not there is logged and dropped; the rest of the script runs.
		Main.scene.PlayScenario("setMULT nothing\nwaitMULT nothing\ndefine AFTER_MULT");
		Run("wait 0.1");
		Assert.True(Main.instance.VariablesFind("AFTER_MULT".GetHashPositive()));
		Assert.Contains("MULT nothing object not found", Errors.ToString());
	}

	[Fact]
	public void BlockVideoDrawsItsBlocks()
	{
		Enter();
		Main.scene.PlayScenario("waitAnimation screen play");
		Run("wait 0.1");
		GameObject screen = GameObject.Find("screen");
		MeshRenderer renderer = screen.GetComponent<MeshRenderer>();
		Assert.Equal("front", renderer.sortingLayerName);
		Assert.Equal(9999, renderer.sortingOrder);
		Assert.Equal("blocks", renderer.material.mainTexture.name);
		Mesh mesh = screen.GetComponent<MeshFilter>().mesh;
		Assert.Equal(16, mesh.vertices.Length);
		Assert.Equal(24, mesh.triangles.Length);
		// 2x2 blocks of 16 px on 0.16 units, centred; frame 0 draws texture blocks 0 1 2 3 in place.
		Assert.Equal(new Vector3(-0.16f, 0.16f, 0), mesh.vertices[0]);
		Assert.Equal(new[] { 0, 1, 2, 3 }, Blocks(mesh));
		// Frame 1 (3 -2 0): block 0 shows texture block 3, blocks 1 and 2 keep theirs, block 3 shows block 0.
		Run("wait 0.3");
		Assert.Equal(1, screen.GetComponent<VideoSceneObject>().GetCurrentFrame());
		Assert.Equal(new[] { 3, 1, 2, 0 }, Blocks(mesh));
		Run("wait 0.5");
		Assert.False(Main.scene.IsPlayScenario());
		Assert.Equal("", Errors.ToString());
	}

	// Which 16 px block of the 32x32 texture each quad shows, from its top-left UV (inset by a texel).
	static int[] Blocks(Mesh mesh)
	{
		Vector2[] uv = mesh.uv;
		return Enumerable.Range(0, 4).Select(i => Mathf.FloorToInt(uv[4 * i].x * 2) + 2 * Mathf.FloorToInt((1 - uv[4 * i].y) * 2)).ToArray();
	}
}
