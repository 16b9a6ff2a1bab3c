// The host's scene kit: small builders for the objects a scene file would hold (named objects, colliders,
// buttons, texts, animations), used by Scenes and by the tests.
using System.Collections.Generic;
using UnityEngine;

public static class Kit
{
	static int s_Slot;

	// A named object under a parent, on the parent's layer, at the parent's origin.
	public static GameObject Obj(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.layer = parent.layer;
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
		}
		return go;
	}

	// The objects along a path under a root, made where missing; the last one is returned.
	public static GameObject Path(GameObject root, string path)
	{
		GameObject current = root;
		foreach (string part in path.Split('/'))
		{
			Transform found = current.transform.Find(part);
			current = found != null ? found.gameObject : Obj(part, current);
		}
		return current;
	}

	// Colliders of one screen are laid out on a grid so that none hides another from a click.
	public static void NewLayout()
	{
		s_Slot = 0;
	}

	// An object a click can reach: a box in the next free place of the layout.
	public static GameObject Item(GameObject parent, string path)
	{
		GameObject go = Path(parent, path);
		go.transform.position = new Vector3(-7.0f + (s_Slot % 8) * 2.0f, 4.0f - (s_Slot / 8) * 1.2f, 0.0f);
		go.AddComponent<BoxCollider>().size = new Vector3(1.5f, 1.0f, 1.0f);
		s_Slot++;
		return go;
	}

	// A GUI button: a collider, the button and the two clips it plays on roll-over and press.
	public static GameObject Button(GameObject parent, string path)
	{
		GameObject go = Item(parent, path);
		go.AddComponent<GUIButton>();
		Anim(go, false, "OnMouseOver", "OnMouseDown");
		return go;
	}

	// A button with its on and off looks that a screen turns off and on.
	public static GameObject SpecialButton(GameObject parent, string path)
	{
		GameObject go = Item(parent, path);
		go.AddComponent<GUISpecialButton>();
		Obj("Bt_On", go);
		Obj("Bt_Off", go);
		Obj("Sprite", go);
		return go;
	}

	// A text mesh (with its renderer) that the player reads.
	public static tk2dTextMesh Text(GameObject parent, string path, string text)
	{
		GameObject go = Path(parent, path);
		go.AddComponent<MeshRenderer>();
		tk2dTextMesh mesh = go.AddComponent<tk2dTextMesh>();
		mesh.text = text;
		return mesh;
	}

	// A picture: a blank sprite the player would see under that name.
	public static GameObject Sprite(GameObject parent, string path)
	{
		GameObject go = Path(parent, path);
		go.AddComponent<MeshRenderer>();
		go.AddComponent<tk2dSprite>();
		return go;
	}

	// An animation with the clips of the clip data, the first one its default clip.
	public static Animation Anim(GameObject go, bool playAutomatically, params string[] clips)
	{
		Animation anim = go.AddComponent<Animation>();
		anim.playAutomatically = playAutomatically;
		foreach (string clip in clips)
			anim.AddClip(AnimationClip.Named(clip), clip);
		return anim;
	}

	// The animation's events go to this screen.
	public static void Events(GameObject go, GUIScreen screen)
	{
		go.AddComponent<GUIAnimationEvent>().m_MainScreen = screen;
	}

	// A screen of the GUI, of its type, under the GUI root.
	public static T Screen<T>(GameObject gui, string name, GUIManager.GUIType type) where T : GUIScreen
	{
		NewLayout();
		T screen = Obj(name, gui).AddComponent<T>();
		screen.m_Type = type;
		return screen;
	}

	// An input action of the MPInputManager tree: an object named as the action, holding its keys.
	public static MPInputAction Action(GameObject parent, string name, params KeyCode[] keys)
	{
		MPInputAction action = Obj(name, parent).AddComponent<MPInputAction>();
		action.inputs = new List<MPInput>();
		foreach (KeyCode key in keys)
		{
			MPKeyboardInput input = Obj(key.ToString(), action.gameObject).AddComponent<MPKeyboardInput>();
			input.key = key;
			action.inputs.Add(input);
		}
		return action;
	}
}
