/*
 * Checks the interaction scripts in the scenes that example/ builds. Input comes from the stubbed
 * Input class: Press, Move and Release set the pointer, and the press counts as new only until the
 * end of the next frame. Other actions call the scripts' public methods directly. Every test
 * starts with Host.Load, which gives it a fresh scene and data folder. Player's state is static,
 * which is why Host.cs turns off parallel test runs.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Input = UnityEngine.Input;

// Drag and turn, swatch drop, animated parts, colour, camera, platform objects, sign-in and scene
// change through the scenes that example/ builds.
public class InteractionTests {
	[Fact]
	public void DragMovesAPlacedModuleFlatThenLocksAndTurnsIt() {
		Host.Load("Katalog", catalog: true);
		ObjectController c = Host.Place("Cell0_0", "Cell0_1");
		GameObject module = c.objects[0], inMargin = c.objects[1];
		// Moved far to the left so that a later press near the screen's left edge lands on this
		// module and not on the first.
		inMargin.transform.position = new Vector3(-6.3f, 0, 0);
		var drag = Host.Get<DragRigidbody>("DragRigidbody");
		Rigidbody body = module.GetComponent<Rigidbody>();

		// 512 by 384 is the centre of the stub's 1024 by 768 screen. The first frame sees the
		// press as new, and the three frames after the 100 by 50 pixel move are expected to have
		// carried the module to positive x and z while it stays on the floor.
		Input.Press(512, 384);
		Host.Frames(1);
		Input.Move(612, 434);
		Host.Frames(3);
		Vector3 p = module.transform.position;
		Assert.True(p.x > 1 && p.z > 0.5f, p.ToString());
		Assert.Equal(0f, p.y);
		// After release the module is expected to be frozen in place, with its drag values reset
		// and the marker attached to it.
		Input.Release();
		Host.Frames(2);
		Assert.Equal(RigidbodyConstraints.FreezeAll, body.constraints);
		Assert.Equal((0f, 0.05f), (body.drag, body.angularDrag));
		Assert.Equal(module.transform, Host.Find("Marker").transform.parent);

		drag.rotateLeft();
		// rotateLeft adds 15 degrees. The two rotateRight calls go 15 → 0 → -15, which eulerAngles
		// reports as 345.
		Assert.Equal(15f, module.transform.rotation.eulerAngles.y, 2);
		drag.rotateRight();
		drag.rotateRight();
		Assert.Equal(345f, module.transform.rotation.eulerAngles.y, 2);

		// A press near the left edge is expected to unfreeze the module moved into that margin.
		Input.Press(60, 384);
		Host.Frames(1);
		Input.Release();
		Assert.Equal(RigidbodyConstraints.None, inMargin.GetComponent<Rigidbody>().constraints);
		// Once moving is disabled, a press over the first module must leave it frozen.
		drag.disableMove();
		Input.Press(612, 434);
		Host.Frames(1);
		Input.Release();
		Assert.Equal(RigidbodyConstraints.FreezeAll, body.constraints);
	}

	[Fact]
	public void SwatchDropRetexturesOnlyMatchingPartsOfThatModule() {
		Host.Load("Katalog", catalog: true);
		ObjectController c = Host.Place("Cell0_0", "Cell0_1");
		// The drop goes to the first module only: its Fabric part takes k101 at scale 2 by 4,
		// while its Wood part and the second module keep their textures.
		c.objects[0].SendMessage("OnDrop", Host.Find("Cell3_0"));
		Material fabric = Host.Slot(c.objects[0], "Fabric");
		Assert.Equal("k101", fabric.mainTexture.name);
		Assert.Equal((2f, 4f), (fabric.mainTextureScale.x, fabric.mainTextureScale.y));
		Assert.Equal("wood", Host.Slot(c.objects[0], "Wood").mainTexture.name);
		Assert.Equal("fabric", Host.Slot(c.objects[1], "Fabric").mainTexture.name);
		// Wood swatches are not draggable.
		Assert.False(Host.Get<UIDragDropItem>("Cell5_0").enabled);
	}

	[Fact]
	public void AnimationsOpenForwardsThenCloseBackwards() {
		Host.Load("Katalog");
		var group = Host.Get<AnimationGroup>("AnimationGroup");
		Animation door = Host.Find("Door0").animation;
		// 10 frames of 0.02 s are 0.2 s. A second call while the door is still opening is expected
		// to leave it going forward. 50 more frames bring it to 1.2 s, past the clip length of 1,
		// so the stub clamps the time at 1 and stops.
		group.PlayAnims();
		Host.Frames(10);
		group.PlayAnims();
		Assert.True(door.IsPlaying("Open"));
		Assert.Equal(1f, door["Open"].speed);
		Host.Frames(50);
		Assert.False(door.IsPlaying("Open"));
		Assert.Equal(1f, door["Open"].time);

		// The third call plays backwards: 1 - 10 × 0.02 = 0.8, and every part is then reported as
		// not opened.
		group.PlayAnims();
		Host.Frames(10);
		Assert.Equal(-1f, door["Open"].speed);
		Assert.Equal(0.8f, door["Open"].time, 3);
		Assert.Equal(new[] { false, false }, group.Opened);
	}

	[Fact]
	public void PickedColourTintsTheThumbsAfterTheFirstCall() {
		Host.Load("Katalog");
		Material[] thumbs = { Host.Slot(Host.Find("Thumb0")), Host.Slot(Host.Find("Thumb1")) };
		Assert.All(thumbs, m => Assert.Equal(Color.white, m.color));
		// Choosing green tints both thumbnails; resetThumb brings them back to white.
		Host.Get<UIColorPicker>("ColorPicker").Select(new Color(0, 1, 0));
		Assert.All(thumbs, m => Assert.Equal(new Color(0, 1, 0), m.color));
		Host.Get<UIColorRenderer>("ColorRenderer").resetThumb();
		Assert.All(thumbs, m => Assert.Equal(Color.white, m.color));
	}

	[Fact]
	public void CameraIsHiddenShownAndToggled() {
		Host.Load("Katalog");
		var d = Host.Get<DisableObject>("DisableObject");
		GameObject kamera = Host.Find("ARCamera");
		d.disableNow();
		Assert.False(kamera.activeSelf);
		d.enableNow();
		Assert.True(kamera.activeSelf);
		// toogleKamera flips the camera's active state each time it is called.
		d.toogleKamera();
		Assert.False(kamera.activeSelf);
		d.toogleKamera();
		Assert.True(kamera.activeSelf);
	}

	/// <summary>
	/// Runs once per InlineData: on Android the object named DisableforWebGL is expected to be
	/// shown and EnableforWebGL hidden, and on the editor the reverse.
	/// </summary>
	[Theory]
	[InlineData(RuntimePlatform.WindowsEditor, false)]
	[InlineData(RuntimePlatform.Android, true)]
	public void PlatformObjectsAreShownByPlatform(RuntimePlatform platform, bool mobile) {
		Host.Load("Katalog", platform: platform);
		Assert.Equal(mobile, Host.Find("DisableforWebGL").activeSelf);
		Assert.Equal(!mobile, Host.Find("EnableforWebGL").activeSelf);
	}

	[Fact]
	public void HiddenCodeOpensTheUserPanel() {
		Host.Load("Katalog");
		var user = Host.Get<UserInfo>("UserInfo");
		// Only the second digit sequence is expected to open the user panel; the first must not.
		foreach (char digit in "2355") user.debugClick(Host.Find(digit.ToString()));
		Host.Frames(1);
		Assert.False(Host.Plays("UserPanel"));
		foreach (char digit in "12354") user.debugClick(Host.Find(digit.ToString()));
		Host.Frames(1);
		Assert.True(Host.Plays("UserPanel"));
	}

	[Fact]
	public void SignInWritesTheUserAndLoadsKatalog() {
		Host.Load("LoginScene");
		string userFile = Host.Data + "\\user.cfg";
		Host.Get<UIInput>("UserName").value = "ayse";
		// With this password nothing is written and the scene stays on LoginScene after five
		// frames.
		Host.Get<UIInput>("UserPass").value = "ayse2";
		Host.Get<UserInfo>("UserInfo").sendUser();
		Assert.False(File.Exists(userFile));
		Host.Frames(5);
		Assert.Equal("LoginScene", Application.loadedLevelName);

		Host.Load("LoginScene");
		userFile = Host.Data + "\\user.cfg";
		Host.Get<UIInput>("UserName").value = "ayse";
		// With this password the user file is written at once, with the name on its first line,
		// and Katalog is loaded within five frames.
		Host.Get<UIInput>("UserPass").value = "ayse";
		Host.Get<UserInfo>("UserInfo").sendUser();
		Assert.Equal("ayse", File.ReadAllLines(userFile)[0]);
		Host.Frames(5);
		Assert.Equal("Katalog", Application.loadedLevelName);
	}

	[Fact]
	public void GoCatalogShowsLoadingProgressThenLoads() {
		Host.Load("Katalog");
		var sprite = Host.Get<UISprite>("LoadingSprite");
		// The stub's LoadLevelAsync raises progress by 0.3 a frame, from 0 to 0.9, and loads the
		// level on the frame after that, so four frames reach the Catalog scene. Distinct drops
		// the repeated first sprite name.
		Host.Get<ChangeScene>("ChangeScene").goCatalog();
		Assert.True(Host.Find("LoadingPanel").activeSelf);
		var seen = new List<string> { sprite.spriteName };
		for (int i = 0; i < 4; i++) {
			Host.Frames(1);
			seen.Add(sprite.spriteName);
		}
		Assert.Equal(new[] { "Loading_00", "Loading_03", "Loading_06", "Loading_09" }, seen.Distinct());
		Assert.Equal("Catalog", Application.loadedLevelName);
	}
}
