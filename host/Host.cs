// The host: plays the engine's part for a run of the game and no more. It builds the scene that GSYS looks up,
// sends the engine's messages through the stand-in's frame loop, injects the input given to it and reads what
// the frame drew from the game's own draw queue.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Host
{
	/// <summary>The scene of the game: "Main Camera" (Camera, AudioSource, GSYS) with its child "SEObject",
	/// "TouchParticle" and an EventSystem. Awake/OnEnable run as the objects come alive, as in the engine.</summary>
	public static GSYS BuildScene()
	{
		EngineLoop.Reset();
		var es = new GameObject("EventSystem");
		es.AddComponent<EventSystem>();
		var touch = new GameObject("TouchParticle");
		touch.AddComponent<ParticleScript>();
		var cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.SetActive(false);
		cam.AddComponent<Camera>();
		cam.AddComponent<AudioSource>();
		var se = new GameObject("SEObject");
		se.transform.SetParent(cam.transform);
		se.AddComponent<AudioSource>();
		GSYS gsys = cam.AddComponent<GSYS>();
		cam.SetActive(true);
		EngineLoop.SendApplicationFocus(true);
		return gsys;
	}

	/// <summary>The player types TEXT into the name field on screen (NameInput's input field) and closes the keyboard:
	/// the field's end of edit goes to NameInput.OnEndEdit, as the "3D/NameInput" prefab (an engine asset the project
	/// does not hold) wires it.</summary>
	public static void TypeName(string text)
	{
		foreach (NameInput n in EngineLoop.AllComponents.OfType<NameInput>().ToList()) { n.Field.text = text; n.OnEndEdit(); }
	}

	/// <summary>The phase the game is in.</summary>
	public static int Phase => Glb.Wk.game_system.gameLibWork.gamPha;

	/// <summary>In a battle, " | battle: phase P | hp H/MAX ..." (the party, then the enemies), else empty.</summary>
	public static string Battle()
	{
		var app = Glb.Wk.game_system.gameLibWork;
		if (!app.battle_flg) return "";
		return $" | battle: phase {app.btl_pha} | hp " + string.Join(" ", Enumerable.Range(0, app.btl_chr_max).Select(i => $"{app.btl_chr_hp[i]}/{app.btl_chr_hp_max[i]}"));
	}

	static object Field(object o, string name) =>
		o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);

	/// <summary>The lines of text the last frame drew, top to bottom (glyphs on one row joined left to right).</summary>
	public static List<string> Texts()
	{
		var glyphs = (System.Collections.IDictionary)Field(Glb.Wk.game_system, "font_str_req_dict");
		var rows = new SortedDictionary<int, List<(float x, string s)>>();
		if (glyphs == null) return new List<string>();
		foreach (object g in glyphs.Values)
		{
			int y = (int)Math.Round(Convert.ToSingle(Field(g, "y")) / 8f);
			if (!rows.TryGetValue(y, out var row)) rows[y] = row = new List<(float, string)>();
			row.Add((Convert.ToSingle(Field(g, "x")), (string)Field(g, "str")));
		}
		return rows.Values.Select(r => string.Concat(r.OrderBy(g => g.x).Select(g => g.s))).ToList();
	}

	/// <summary>The names of the images the last frame drew: the textures of the 2D layers it rendered, the font aside.</summary>
	public static List<string> Images()
	{
		object gs = Glb.Wk.game_system;
		var layers = (GameObject[])Field(gs, "gobj2d_tbl");
		var fonts = (Font[])Field(gs, "tex_font_res");
		var names = new List<string>();
		if (layers == null) return names;
		foreach (GameObject layer in layers)
		{
			if (layer == null || !layer.activeInHierarchy) continue;
			var mr = layer.GetComponent<MeshRenderer>();
			if (mr == null) continue;
			foreach (Material m in mr.sharedMaterials)
			{
				Texture t = m != null ? m.mainTexture : null;
				if (t == null || (fonts != null && fonts.Any(f => f != null && f.material.mainTexture == t))) continue;
				if (!names.Contains(t.name)) names.Add(t.name);
			}
		}
		return names;
	}
}
