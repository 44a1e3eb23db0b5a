using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What the scene builders share: plain objects, NGUI widgets, and the blank placeholders (prefabs,
/// materials, textures, animation clips) that stand where the scene files held art.
/// </summary>
public static class SceneKit
{
	/// <summary>
	/// The click sounds of the buttons made for the scene being built, for AudioEnabledManager.
	/// </summary>
	public static readonly List<UIPlaySound> ButtonSounds = new List<UIPlaySound>();

	public static GameObject Make(string name, GameObject parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.layer = parent.layer;
		}
		go.SetActive(active);
		return go;
	}

	public static GameObject Make(string name, GameObject parent, Vector3 localPosition)
	{
		GameObject go = Make(name, parent);
		go.transform.localPosition = localPosition;
		return go;
	}

	public static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component, new()
	{
		return Make(name, parent, active).AddComponent<T>();
	}

	public static BoxCollider Box(GameObject go, Vector3 center, Vector3 size)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.center = center;
		box.size = size;
		box.isTrigger = true;
		return box;
	}

	public static ChangeLabelText Label(string name, GameObject parent, string text = "")
	{
		GameObject go = Make(name, parent);
		go.AddComponent<UILabel>().text = text;
		return go.AddComponent<ChangeLabelText>();
	}

	/// <summary>
	/// An NGUI button: sprite, collider for the touch, click sound and ButtonFunctions.
	/// </summary>
	public static ButtonFunctions Button(string name, GameObject parent, bool active = true)
	{
		GameObject go = Make(name, parent, active);
		go.AddComponent<UISprite>().spriteName = name;
		Box(go, Vector3.zero, Vector3.one);
		ButtonSounds.Add(go.AddComponent<UIPlaySound>());
		return go.AddComponent<ButtonFunctions>();
	}

	/// <summary>
	/// An Animation holding blank clips of the given length that play once.
	/// </summary>
	public static Animation Clips(GameObject go, float length, params string[] names)
	{
		Animation anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		foreach (string clip in names)
		{
			anim.AddClip(clip, length, false);
		}
		return anim;
	}

	/// <summary>
	/// A prompt: an object, off until shown, whose "Prompt" clip PromptAnim plays.
	/// </summary>
	public static PromptAnim Prompt(string name, GameObject parent, bool active = false)
	{
		GameObject go = Make(name, parent, active);
		PromptAnim prompt = go.AddComponent<PromptAnim>();
		prompt.myAnim = Clips(go, 0.4f, "Prompt");
		return prompt;
	}

	/// <summary>
	/// A blank prefab template; the parts the caller adds under it stay templates too.
	/// </summary>
	public static GameObject Prefab(string name)
	{
		GameObject go = new GameObject(name);
		EngineHost.MakePrefab(go);
		return go;
	}

	public static Material Material(string name)
	{
		Material material = new Material(Shader.Find("Mobile/Diffuse"));
		material.name = name;
		return material;
	}

	public static Texture Texture(string name)
	{
		Texture texture = new Texture();
		texture.name = name;
		return texture;
	}

	/// <summary>
	/// A pooled effect: ParticleLifetime over a particle system that plays when it turns on.
	/// </summary>
	public static GameObject Effect(string name, float lifetime = 1f)
	{
		GameObject fx = Prefab(name);
		ParticleSystem particles = Make("Particles", fx).AddComponent<ParticleSystem>();
		particles.duration = lifetime;
		ParticleLifetime life = fx.AddComponent<ParticleLifetime>();
		life.lifetime = lifetime;
		life.shurikenParticles = new ParticleSystem[] { particles };
		life.legacyParticles = new ParticleEmitter[0];
		return fx;
	}
}

/// <summary>
/// Builds a scene by name, as loading its scene file would: the objects first, then Awake and
/// OnEnable for all, and Start before the first frame.
/// </summary>
public static class Scenes
{
	public static bool Exists(string name)
	{
		return name == "GameScene" || name == "MainMenuScene" || name == "OptionsScene" || name == "StoreScene";
	}

	public static void Build(string name)
	{
		EngineHost.BeginScene();
		SceneKit.ButtonSounds.Clear();
		switch (name)
		{
			case "GameScene": GameScene.Build(); break;
			case "MainMenuScene": MainMenuScene.Build(); break;
			case "OptionsScene": OptionsScene.Build(); break;
			case "StoreScene": StoreScene.Build(); break;
		}
		EngineHost.EndScene();
		EngineHost.CurrentScene = name;
	}
}
