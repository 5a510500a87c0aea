/*
 * Checks ObjectController through the Katalog scene with the catalog data copied in, placing cells
 * as the list buttons do and reading the labels, texture names and placed objects. Total reads the
 * label that shows the sum of prices. TL formats a float the way the tests expect the sum to
 * appear. Dress puts a new named texture on a part, so checkFabrics sees the chosen names.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Placing modules, sets, fabrics and woods through the Katalog scene's cells, with the catalog data:
// Cell0_0 00004 (corner, 1.250,50), Cell0_1 00005 (899,90), Cell1_0 desk 00008 (450), Cell1_1 desk
// 02643 (650), Cell2_0 set01 (2.100), Cell3_0 fabric k101, Cell4_0 fabric k202, Cell5_0 wood a319,
// Cell5_1 wood a500, Cell6_0 floor p100.
public class ObjectControllerTests {
	static string Total() { return Host.Text("PriceLabel8"); }
	/// <summary>
	/// Uses float.ToString in the current culture; for example, 1700.5f gives "1700.5 TL" under a
	/// culture that writes a dot as decimal mark. The per-item label instead shows the catalog's
	/// own text, such as 1.250,50.
	/// </summary>
	static string TL(float price) { return price.ToString() + " TL"; }
	/// <summary>
	/// A fresh 1 by 1 texture each time, so only its name is compared.
	/// </summary>
	static void Dress(GameObject o, string part, string texture) { Host.Slot(o, part).mainTexture = new Texture2D(1, 1) { name = texture }; }

	[Fact]
	public void ModulesAndDesksArePlacedPricedAndCapped() {
		Host.Load("Katalog", catalog: true);
		ObjectController c = Host.Place("Cell0_0", "Cell1_0");
		// Placed objects are named "Brasadex_" plus the code plus "(Clone)". Host.Codes takes the
		// five characters after that nine-character prefix.
		Assert.Equal(new[] { "Brasadex_00004(Clone)", "Brasadex_00008(Clone)" }, c.objects.Select(o => o.name));
		Assert.Equal(new[] { "Köşe Modül", "Masa" }, new[] { Host.Text("CodeLabel0"), Host.Text("CodeLabel1") });
		Assert.Equal("1.250,50 TL", Host.Text("PriceLabel0"));
		// 1250.50 for the corner module plus 450 for the desk = 1700.50.
		Assert.Equal(TL(1700.5f), Total());

		Host.Get<WrapperDetail>("Cell1_1").objectImage = "09999.jpg";
		// Pointing the cell at an image that is not in the catalog is expected to print an
		// exception rather than throw out of Place.
		Assert.Contains("Exception", Host.Printed(() => Host.Place("Cell1_1")));

		// At most 8 objects may be placed, so the last of these seven attempts is refused with a
		// dialog.
		Host.Place(Enumerable.Repeat("Cell0_1", 7).ToArray());
		Assert.Equal(8, c.objects.Count);
		Assert.Contains("8'den fazla", Host.Text("DialogLabel"));
		Assert.True(Host.Plays("DialogPanel"));
	}

	[Fact]
	public void SetIsLaidOutAndItsDesksAreReplaced() {
		Host.Load("Katalog", catalog: true);
		// Gives the set a layout. It is expected to place the four pieces below, with the fourth
		// at z = -0.5, and to record the set's code and price.
		Host.Get<WrapperDetail>("Cell2_0").objectDetail = "101000000000000002";
		ObjectController c = Host.Place("Cell2_0");
		Assert.Equal(new[] { "00004", "00005", "00008", "00008" }, Host.Codes(c));
		Assert.Equal(-0.5f, c.objects[3].transform.position.z, 3);
		Assert.Equal("set01", c.setCode);
		Assert.Equal(TL(2100f), Total());

		// The expected codes show both desks from the set replaced by 02643 and no further 00005.
		// The total is 2100 for the set plus 650 for the desk, which is 2750.
		Host.Place("Cell0_1", "Cell1_1");
		Assert.Equal(new[] { "00004", "00005", "02643" }, Host.Codes(c));
		Assert.Equal(TL(2750f), Total());

		// A second set is refused: the count stays at 3 and a dialog explains why.
		Host.Place("Cell2_0");
		Assert.Equal(3, c.objects.Count);
		Assert.Contains("yeni takım eklemez", Host.Text("DialogLabel"));
	}

	[Fact]
	public void FabricRetexturesModuleFabricsAndRoomTextiles() {
		Host.Load("Katalog", catalog: true);
		ObjectController c = Host.Place("Cell0_0", "Cell3_0");
		// The fabric reaches the curtain too, but at scale 6 by 12 instead of the module's 2 by 4;
		// the module's Wood part is not changed.
		Material fabric = Host.Slot(c.objects[0], "Fabric"), curtain = Host.Slot(Host.Find("Curtain"));
		Assert.Equal("k101", fabric.mainTexture.name);
		Assert.Equal((2f, 4f), (fabric.mainTextureScale.x, fabric.mainTextureScale.y));
		Assert.Equal("k101", curtain.mainTexture.name);
		Assert.Equal((6f, 12f), (curtain.mainTextureScale.x, curtain.mainTextureScale.y));
		Assert.Equal("wood", Host.Slot(c.objects[0], "Wood").mainTexture.name);
	}

	[Fact]
	public void WoodGoesToTheRoomThenTheModulesWithinTheTableColours() {
		Host.Load("Katalog", catalog: true);
		// The first click on a wood only dresses the room cabinet, at scale 24 by 48. Clicking the
		// same wood again dresses every placed object's Wood part without a dialog.
		ObjectController c = Host.Place("Cell0_1", "Cell1_0", "Cell5_0");
		Material cabinet = Host.Slot(Host.Find("Cabinet"));
		Assert.Equal("a319", cabinet.mainTexture.name);
		Assert.Equal((24f, 48f), (cabinet.mainTextureScale.x, cabinet.mainTextureScale.y));
		Assert.Equal("wood", Host.Slot(c.objects[0], "Wood").mainTexture.name);

		Host.Place("Cell5_0");
		Assert.Equal("", Host.Text("DialogLabel"));
		Assert.All(c.objects, o => Assert.Equal("a319", Host.Slot(o, "Wood").mainTexture.name));

		// Clicking a500 twice changes the cabinet, but the modules keep a319 and a dialog says the
		// colour is not produced.
		Host.Place("Cell5_1", "Cell5_1");
		Assert.Equal("a500", cabinet.mainTexture.name);
		Assert.Contains("renkte üretmemektedir", Host.Text("DialogLabel"));
		Assert.All(c.objects, o => Assert.Equal("a319", Host.Slot(o, "Wood").mainTexture.name));
	}

	[Fact]
	public void CheckFabricsAllowsTwoFabricsAndOneWood() {
		Host.Load("Katalog", catalog: true);
		// Three modules. With one k101 and two default fabrics there are two distinct names and no
		// dialog; the k202 makes a third, which is expected to bring the fabric warning.
		ObjectController c = Host.Place("Cell0_0", "Cell0_1", "Cell0_1");
		Dress(c.objects[0], "Fabric", "k101");
		c.checkFabrics();
		Assert.Equal("", Host.Text("DialogLabel"));
		Dress(c.objects[1], "Fabric", "k202");
		c.checkFabrics();
		Assert.Contains("kumaş", Host.Text("DialogLabel"));

		// All fabrics are the same now, but one Wood part differs from the rest, so the wood
		// warning is expected.
		c.objects.ForEach(o => Dress(o, "Fabric", "k101"));
		Dress(c.objects[2], "Wood", "a319");
		c.checkFabrics();
		Assert.Contains("ahşap", Host.Text("DialogLabel"));

		// The dialog text stays until it is cleared, so it is cleared here before the last check.
		Host.Get<UILabel>("DialogLabel").text = "";
		Dress(c.objects[2], "Wood", "wood");
		DragObject drag = c.objects[0].GetComponent<DragObject>();
		// Twenty copies of the same fabric entry must still count as one fabric.
		drag.fabrics.AddRange(Enumerable.Repeat(drag.fabrics[0], 20));
		c.checkFabrics();
		Assert.Equal("", Host.Text("DialogLabel"));
	}

	[Fact]
	public void CheckOrderShowsTheCornerStepForCornerModules() {
		Host.Load("Katalog", catalog: true);
		// A single module of this kind goes straight to the mail panel. With a corner module the
		// corner panel comes first; after solaKose it goes on to the mail panel, and sagKose is
		// expected to be -1.
		ObjectController c = Host.Place("Cell0_1");
		c.checkOrder();
		Host.Frames(1);
		Assert.True(Host.Plays("MailPanel"));
		Assert.False(Host.Plays("CornerPanel"));

		// Loads the scene again, so the second case starts from an empty list.
		Host.Load("Katalog", catalog: true);
		c = Host.Place("Cell0_1", "Cell0_0");
		c.checkOrder();
		c.solsagKontrol();
		Host.Frames(1);
		Assert.True(Host.Plays("CornerPanel"));
		Assert.False(Host.Plays("MailPanel"));
		c.solaKose();
		c.solsagKontrol();
		Host.Frames(1);
		Assert.True(Host.Plays("MailPanel"));
		Assert.Equal(-1, c.sagKose);
	}

	[Fact]
	public void ArAndVrMoveModulesAndVrShowsThem() {
		Host.Load("Katalog", catalog: true);
		ObjectController c = Host.Place("Cell0_0");
		c.change2AR();
		Assert.Equal("ARparent", c.objects[0].transform.parent.name);
		DragObject d = c.objects[0].GetComponent<DragObject>();
		// Hides a mesh and turns off a collider by hand; change2VR is expected to show and turn
		// them on again, as well as re-parenting the module.
		d.meshes[0].GetComponent<MeshRenderer>().enabled = false;
		d.colliders[0].enabled = false;
		c.change2VR();
		Assert.Equal("VRparent", c.objects[0].transform.parent.name);
		Assert.True(d.meshes[0].GetComponent<MeshRenderer>().enabled);
		Assert.True(d.colliders[0].enabled);
	}

	[Fact]
	public void ClearListEmptiesTheRoomTheListsAndTheSet() {
		Host.Load("Katalog", catalog: true);
		ObjectController c = Host.Place("Cell2_0");
		GameObject placed = c.objects[0];
		c.clearList();
		// Compares with == rather than Assert.Null: for a UnityEngine.Object, == treats a
		// destroyed object as null, which a plain reference check would not do.
		Assert.True(placed == null);
		Assert.Empty(c.prodName.Concat(c.prodCode).Concat(c.prodPrice).Concat(c.prodType));
		Assert.Equal("", c.setCode);

		Host.Place("Cell0_0");
		Assert.Single(c.objects);
		// After clearing, only the one new module counts: 1250.5.
		Assert.Equal(TL(1250.5f), Total());

		Assert.Equal("OpenURL http://www.homestore.example", Host.Printed(c.openWebSite).Trim());
		// The controller reloads the scene. After one frame the rebuilt controller is a new
		// instance and has nothing placed.
		c.ResetScene();
		Host.Frames(1);
		Assert.NotSame(c, Host.Get<ObjectController>("ObjectController"));
		Assert.Empty(Host.Get<ObjectController>("ObjectController").objects);
	}
}
