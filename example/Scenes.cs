// The host's scenes: builds the objects that SplashScene, LoginScene and Katalog hold, with the
// scripts' own components and the field values that a scene would hold, and the module prefabs.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Scenes {
	/// <summary>
	/// Default server, replaced by --server in Main before the Katalog scene reads it for the
	/// loader and the order address.
	/// </summary>
	public static string server = "http://127.0.0.1:5080";

	public static void Register() {
		Player.Register("SplashScene", Splash);
		Player.Register("LoginScene", Login);
		Player.Register("Katalog", Katalog);
		// Used only for getCode; this instance is never added to a GameObject.
		var codes = new ObjectController();
		// Builds 26 module prefabs, one for each code index from 0 to 25.
		for (int i = 0; i < 26; i++) Module(codes.getCode(i));
	}

	static GameObject Make(string name, GameObject parent = null) {
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}
	/// <summary>
	/// Each component gets its own object, named so that a typed command can find it.
	/// </summary>
	static T Add<T>(string name, GameObject parent = null) where T : Component { return Make(name, parent).AddComponent<T>(); }

	// An object with a mesh renderer whose slot 0 holds a texture of that name.
	static GameObject Mesh(string name, GameObject parent, string texture) {
		GameObject go = Make(name, parent);
		// The 1x1 texture only carries the name.
		go.AddComponent<MeshRenderer>().materials = new[] { new Material { mainTexture = new Texture2D(1, 1) { name = texture } } };
		return go;
	}

	static void Splash() {
		Add<ChangeScene>("ChangeScene").trackingSampleDone();
	}

	static void Login() {
		var user = Add<UserInfo>("UserInfo");
		user.userLabel = Add<UIInput>("UserName");
		user.userPass = Add<UIInput>("UserPass");
	}

	static void Katalog() {
		var camera = Add<Camera>("MainCamera");
		camera.transform.position = new Vector3(0, 10, 0);
		// Euler(90, 0, 0) turns forward (0, 0, 1) to (0, -1, 0), so the camera at height 10 looks
		// straight down on the origin.
		camera.transform.rotation = Quaternion.Euler(90, 0, 0);
		GameObject vr = Make("VRparent"), ar = Make("ARparent");

		var loader = Add<TextureLoader>("TextureLoader");
		loader.servers = new[] { server };
		loader.downloadPanel = Add<TweenAlpha>("DownloadPanel");
		loader.helpPanel = Add<TweenAlpha>("HelpPanel");
		loader.progressLabel = Add<UILabel>("ProgressLabel");

		// Seven lists, wrapper types 0 to 6, each with four child cells named Cell<type>_<index>,
		// such as Cell3_2; the wrap content hands them out in that order at Start.
		for (int type = 0; type <= 6; type++) {
			GameObject list = Make("List" + type);
			list.AddComponent<UIWrapContent>();
			list.AddComponent<ScrollItemUpdate>().wrapperType = type;
			for (int i = 0; i < 4; i++) {
				var cell = Add<UITexture>("Cell" + type + "_" + i, list);
				// The label sits on the cell's own object, beside its texture and its drag item.
				cell.gameObject.AddComponent<WrapperDetail>().wrapperLabel = cell.gameObject.AddComponent<UILabel>();
				cell.gameObject.AddComponent<UIDragDropItem>();
			}
		}

		var controller = Add<ObjectController>("ObjectController");
		controller.maxObject = 8;
		controller.objectVRparent = vr;
		controller.objectARparent = ar;
		controller.pricePanel = Add<TweenAlpha>("PricePanel");
		controller.cornerPanel = Add<TweenAlpha>("CornerPanel");
		controller.mailPanel = Add<TweenAlpha>("MailPanel");
		controller.dialogPanel = Add<TweenAlpha>("DialogPanel");
		controller.dialogPanel.gameObject.AddComponent<DialogPanel>().dialogLabel = Add<UILabel>("DialogLabel");
		// The loop runs maxObject + 2 times, so with 8 there are ten code labels and ten price
		// labels, CodeLabel0 to CodeLabel9.
		for (int i = 0; i < controller.maxObject + 2; i++) {
			controller.codeLabel.Add(Add<UILabel>("CodeLabel" + i));
			controller.priceLabel.Add(Add<UILabel>("PriceLabel" + i));
		}
		controller.furnitureObject.Add(Mesh("Cabinet", null, "oak"));
		controller.furnitureTexNumbers.Add(0);
		controller.textileObject.Add(Mesh("Curtain", null, "linen"));
		controller.textileTexNumbers.Add(0);

		var capture = Add<ScreenCapture>("ScreenCapture");
		capture.gameObject.AddComponent<MegaGrab>();
		capture.masterController = controller;
		capture.nameInput = Add<UIInput>("NameInput");
		capture.mailInput = Add<UIInput>("MailInput");
		capture.phoneInput = Add<UIInput>("PhoneInput");
		capture.cityInput = Add<UIInput>("CityInput");
		capture.noteInput = Add<UIInput>("NoteInput");
		capture.statusLabel = Add<UILabel>("StatusLabel");
		capture.waitPanel = Add<TweenAlpha>("WaitPanel");
		capture.buttonPanel = Add<TweenAlpha>("ButtonPanel");
		capture.mainCamera = camera;
		// The same /order path that OrderServer maps for POST.
		capture.serverName = server + "/order";
		capture.saveName = "order";

		var drag = Add<DragRigidbody>("DragRigidbody");
		drag.myCamera = camera;
		drag.markerObject = Make("Marker");

		var change = Add<ChangeScene>("ChangeScene");
		change.loadingPanel = Make("LoadingPanel");
		// The sprite is a child of the panel, so it is active in the hierarchy only while the
		// panel is.
		change.loadingSprite = Add<UISprite>("LoadingSprite", change.loadingPanel).gameObject;

		var user = Add<UserInfo>("UserInfo");
		user.userPanel = Add<TweenAlpha>("UserPanel").gameObject;
		user.userLabel = Add<UIInput>("UserName");
		user.userPass = Add<UIInput>("UserPass");
		// Ten objects named 0 to 9 with no components; only their names are set here.
		for (int digit = 0; digit <= 9; digit++) Make(digit.ToString());

		var anims = Add<AnimationGroup>("AnimationGroup");
		// Two doors, Door0 and Door1, each with an Animation; Opened holds one flag for each door.
		anims.AnimObject = Enumerable.Range(0, 2).Select(i => Add<Animation>("Door" + i).gameObject).ToArray();
		// Every door gets an Open clip one second long.
		foreach (GameObject door in anims.AnimObject) door.animation.AddClip(new AnimationClip { length = 1 }, "Open");
		anims.Opened = new bool[2];

		var tint = Add<UIColorRenderer>("ColorRenderer");
		tint.mesh = new List<MeshRenderer> { Mesh("Thumb0", null, "thumb").GetComponent<MeshRenderer>(), Mesh("Thumb1", null, "thumb").GetComponent<MeshRenderer>() };
		// One texture number for each mesh in the list above.
		tint.texNumber = new List<int> { 0, 0 };
		// The stub picker calls this at its Start and on every Select, which the color command
		// triggers.
		Add<UIColorPicker>("ColorPicker").onChange.Add(tint.OnColorChange);

		GameObject kamera = Make("ARCamera");
		kamera.AddComponent<Camera>();
		// kamera is the ARCamera object, not the main camera.
		Add<DisableObject>("DisableObject").kamera = kamera;
		Make("DisableforWebGL").AddComponent<DisableforWebGL>();
		Make("EnableforWebGL").AddComponent<EnableforWebGL>();
	}

	// A module prefab: a body with a collider, a wood and a fabric mesh, DragObject and DropObject.
	static void Module(string code) {
		GameObject root = Make("Brasadex_" + code);
		root.AddComponent<Rigidbody>();
		var box = root.AddComponent<BoxCollider>();
		// A centre 0.4 up and a height of 0.8 put the box from y 0 to 0.8 above the root; it is
		// 0.9 wide and deep.
		box.center = new Vector3(0, 0.4f, 0);
		box.size = new Vector3(0.9f, 0.8f, 0.9f);
		GameObject wood = Mesh("Wood", root, "wood"), fabric = Mesh("Fabric", root, "fabric");
		var d = root.AddComponent<DragObject>();
		d.woods.Add(wood);
		d.fabrics.Add(fabric);
		d.meshes.AddRange(new[] { wood, fabric });
		d.woodNumbers.Add(0);
		d.fabricNumbers.Add(0);
		d.uvSize.Add(1);
		d.colliders.Add(box);
		var drop = root.AddComponent<DropObject>();
		drop.uvSize = 1;
		// Here fabric comes first, the reverse of meshes; texNumbers and texTypes pair with parts
		// by index, so fabric gets type 3 and wood 5.
		drop.parts = new[] { fabric, wood };
		drop.texNumbers = new[] { 0, 0 };
		drop.texTypes = new[] { 3, 5 };
		// The root is made as a live object and also stored by Resources under
		// objects/Brasadex_<code>, the same name as the root.
		Resources.Add("objects/Brasadex_" + code, root);
	}
}
