// Replacements for the UI kit's widgets that the scripts use: labels, sprites, textures, inputs,
// tweens, the wrapping list, drag-and-drop items and the colour picker. No drawing: they hold the
// values that a user would see.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILabel : MonoBehaviour {
	public string text;
}

public class UISprite : MonoBehaviour {
	public string spriteName;
}

public class UITexture : MonoBehaviour {
	public Texture mainTexture;
	public Rect uvRect = new Rect(0, 0, 1, 1);
}

public class UIInput : MonoBehaviour {
	public string value;
}

// Runs from its start (factor 0) to its end (factor 1) over duration, or back.
public class UITweener : MonoBehaviour {
	public float duration = 1f;
	public float factor;
	int direction;

	public void PlayForward() { direction = 1; }
	public void PlayReverse() { direction = -1; }

	void Update () {
		if (direction == 0) return;
		factor = Math.Clamp(factor + direction * Time.deltaTime / duration, 0f, 1f);
		if (factor == 0f || factor == 1f) direction = 0;
		OnUpdate(factor);
	}

	protected virtual void OnUpdate (float f) { }
}

public class TweenAlpha : UITweener {
	public float from = 0f;
	public float to = 1f;
	public float alpha;

	protected override void OnUpdate (float f) { alpha = from + (to - from) * f; }
}

// Hands each child cell to onInitializeItem at Start, its index as wrapIndex and realIndex.
public class UIWrapContent : MonoBehaviour {
	public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);
	public OnInitializeItem onInitializeItem;

	void Start () {
		for (int i = 0; i < transform.childCount; i++) {
			if (onInitializeItem != null) onInitializeItem(transform.GetChild(i).gameObject, i, i);
		}
	}
}

// Its enabled says whether the cell can be dragged.
public class UIDragDropItem : MonoBehaviour {
}

// Calls its listeners at Start and whenever a colour is picked, with current set to it.
public class UIColorPicker : MonoBehaviour {
	public static UIColorPicker current;
	public Color value = new Color(1, 0, 0);
	public List<Action> onChange = new List<Action>();

	void Start () { Notify(); }

	public void Select (Color c) {
		value = c;
		Notify();
	}

	void Notify () {
		current = this;
		foreach (Action a in onChange) a();
	}
}
