/*
 * Per-module data: wood and fabric meshes, their texture numbers, UV sizes and colliders, filled
 * by Scenes.Module.
 */
using UnityEngine;
using System.Collections.Generic;

public class DragObject : MonoBehaviour {

	public List<GameObject> woods;
	public List<GameObject> fabrics;
	public List<GameObject> meshes;
	public List<int> woodNumbers;
	public List<int> fabricNumbers;
	public List<float> uvSize;
	public List<Collider> colliders;
}
