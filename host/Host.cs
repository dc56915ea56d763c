// The host: plays the engine's part for a run of the game and no more. It builds the scene that GSYS looks up,
// sends the engine's messages through the stand-in's frame loop, injects the input given to it and reads what
// the frame drew (the 2D layers' meshes, the field, the battle, the sounds played).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Host
{
	/// <summary>The scene of the game: "Main Camera" (Camera, AudioSource, GSYS) with its child "SEObject",
	/// "TouchParticle", "camera 2" (the minimap's) and an EventSystem. Awake/OnEnable run as the objects come alive, as in the engine.</summary>
	public static GSYS BuildScene()
	{
		EngineLoop.Reset();
		s_Shots.Clear();
		s_Music = null;
		var es = new GameObject("EventSystem");
		es.AddComponent<EventSystem>();
		var touch = new GameObject("TouchParticle");
		// Its particles (0 while touching, 1 as a touch begins) are prefabs the project does not hold: blank placeholders.
		touch.AddComponent<ParticleScript>().particle_tbl = new[] { Resources.Load<Particle>("TouchParticle0"), Resources.Load<Particle>("TouchParticle1") };
		// The camera the field's minimap canvas draws with (FieldManager.MiniMapCtrl looks it up by name).
		new GameObject("camera 2").AddComponent<Camera>();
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

	/// <summary>The player types TEXT into the input field on screen (the name field) and closes the keyboard, which
	/// ends the edit.</summary>
	public static void TypeName(string text)
	{
		foreach (var f in EngineLoop.AllComponents.OfType<UnityEngine.UI.InputField>().Where(f => f.gameObject.activeInHierarchy).ToList()) f.Type(text);
	}

	/// <summary>The phase the game is in.</summary>
	public static int Phase => Glb.Wk.game_system.gameLibWork.gamPha;

	/// <summary>The loading gauge's percent while it shows (draw_gage_flg), else -1.</summary>
	public static int Gauge => Glb.Wk.game_system.gameLibWork.draw_gage_flg != 0 ? Glb.Wk.game_system.gameLibWork.draw_gage_len : -1;
	/// <summary>While effects play (each ends itself through its star or star2): " | effects: NAME ... | camera (x, y, z)"
	/// (the game's camera, _cam) with "shake" and "flash" while the effects shake and flash it, else empty; then
	/// " | touch particles N" while N particles that touches made (ParticleScript under "TouchParticle") play.</summary>
	public static string Effects()
	{
		int touch = EngineLoop.AllComponents.Count(c => c is Particle && c.transform.parent?.name == "TouchParticle");
		string made = touch == 0 ? "" : $" | touch particles {touch}";
		var names = EngineLoop.AllComponents.Where(c => c is star || c is star2).Select(e => e.gameObject.name).ToList();
		if (names.Count == 0) return made;
		gameSystem gs = Glb.Wk.game_system;
		return $" | effects: {string.Join(", ", names)} | camera {gs._cam.ToString("F1")}"
			+ (gs.cam_shake_flg ? " shake" : "") + (gs.cam_flush_flg.Any(f => f) ? " flash" : "") + made;
	}

	/// <summary>In a battle, " | battle: phase P | hp H/MAX ..." (the party, then the enemies) and, for each number drawn
	/// alone on its line (the damage shown over a battler), " | number N at (X,Y)": its first glyph's place in screen
	/// pixels, origin bottom left as for taps; else empty.</summary>
	public static string Battle()
	{
		var app = Glb.Wk.game_system.gameLibWork;
		if (!app.battle_flg) return "";
		return $" | battle: phase {app.btl_pha} | hp " + string.Join(" ", Enumerable.Range(0, app.btl_chr_max).Select(i => $"{app.btl_chr_hp[i]}/{app.btl_chr_hp_max[i]}"))
			+ string.Concat(TextsAt().Where(t => t.text.All(char.IsDigit)).Select(t => $" | number {t.text} at ({t.x},{640 - t.y})"));
	}

	static object Field(object o, string name) =>
		o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(o);

	/// <summary>The player on the field: its place (x, height, z: cells of the map, z across its rows) and whether it
	/// is shown, the numbers of the other characters shown, the map (scr_hensu[299]), the ride (scr_flg[37]: 1 ship, 2 airship),
	/// the airship's place (gchr 2) while the party rides it or the map keeps it where it was set down (scr_flg[58]),
	/// the field camera's sight vignette when dark, the minimap camera's place and size while it shows, the field shop's category (scr_hensu[301]),
	/// step (selItm) and gold (scr_hensu[308]) while it is open, the symbols' places (objects 5000 + slot); the player's move mode (ladders, hold,
	/// jump, auto) and what it holds, a pendulum's knock-back and, after a hurt, the leader's HP; the places of the blocks and rocks that move; empty before the field has a player.</summary>
	public static string Player()
	{
		var p = Project3D.FieldManager.Player;
		if (p == null) return "";
		var others = Project3D.FieldManager.Objects.Where(o => o != p && o.Key >= 0 && o.Key < 200 && o.gameObject.activeSelf).Select(o => o.Key).OrderBy(k => k);
		var sight = Project3D.FieldManager.Camera?.GetComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
		var mini = Project3D.FieldManager.MiniMapCamera;
		var app = Glb.Wk.game_system.gameLibWork;
		return $" | player ({p.X:F1},{p.Y:F1},{p.Z:F1}){(p.gameObject.activeSelf ? "" : " hidden")} map {app.scr_hensu[299]}"
			+ (app.scr_flg[37] != 0 ? $" ride {app.scr_flg[37]}" : "")
			+ (sight != null && sight.intensity > 0.05f ? $" dark {sight.intensity:F1}" : "")
			+ (p.MoveMode != Project3D.MoveMode.Ground ? $" {p.MoveMode}" : "") + (p.HoldObject != null ? $" holds {p.HoldObject.Key}" : "")
			+ (p.MoveFlag ? " knocked back" : "") + (p.DamageCount > 0 ? $" hurt hp {(app.scr_hensu[394 + app.scr_hensu[269]] & 0xffff) | (app.scr_hensu[1115 + app.scr_hensu[269]] << 16)}" : "")
			+ $" | characters {string.Join(",", others)}"
			+ ((app.scr_flg[37] == 2 || app.scr_flg[58] != 0) && Project3D.FieldManager.Object(2) is var ship && ship != null ? $" | airship ({ship.X:F1},{ship.Y:F1},{ship.Z:F1})" : "")
			+ (app.scr_hensu[301] != 0 ? $" | shop {app.scr_hensu[301]} step {app.selItm} gold {app.scr_hensu[308]}" : "")
			+ string.Concat(Project3D.FieldManager.Objects.Where(o => o.Type == Project3D.ObjectID.HoldObject || o.Type == Project3D.ObjectID.MoveObject || o.Type == Project3D.ObjectID.RollingRock)
				.Select(o => $" | {o.Type} {o.Key} ({o.transform.position.x:F1},{o.transform.position.y:F1},{o.transform.position.z:F1})"))
			+ string.Concat(Project3D.FieldManager.Objects.Where(o => o.Key >= 5000 && o.gameObject.activeSelf).Select(o => $" | symbol ({o.X:F0},{o.Z:F0})"))
			+ (mini != null && mini.activeInHierarchy ? $" | minimap camera ({mini.transform.position.x:F1},{mini.transform.position.y:F1},{mini.transform.position.z:F1}) size {mini.GetComponentInChildren<UnityEngine.UI.RawImage>().rectTransform.sizeDelta.x}" : "");
	}

	/// <summary>The lines of text the last frame drew, top to bottom (TextsAt without their places).</summary>
	public static List<string> Texts() => TextsAt().Select(t => t.text).ToList();

	/// <summary>The lines of text the last frame drew, top to bottom, each with its place on the screen (its first glyph's,
	/// in the game's 960x640 layout, y down): the glyph quads of the 2D layers read back to their characters
	/// through the font's glyph table (the quad's texture place), those on one row joined left to right.</summary>
	public static List<(string text, int x, int y)> TextsAt()
	{
		var layers = (GameObject[])Field(Glb.Wk.game_system, "gobj2d_tbl");
		var fonts = (Font[])Field(Glb.Wk.game_system, "tex_font_res");
		var glyphs = new List<(int y, float x, float r, char c)>();
		var lines = new List<(string text, int x, int y)>();
		if (layers == null || fonts == null) return lines;
		foreach (GameObject layer in layers.Where(l => l != null && l.activeInHierarchy))
		{
			Mesh mesh = layer.GetComponent<MeshFilter>().mesh;
			Material[] mats = layer.GetComponent<MeshRenderer>().sharedMaterials;
			Vector3[] v = mesh.vertices;
			Vector2[] uv = mesh.uv;
			for (int s = 0; s < mesh.subMeshCount && s < mats.Length; s++)
			{
				Font font = fonts.FirstOrDefault(f => f != null && mats[s] != null && f.material.mainTexture == mats[s].mainTexture);
				if (font == null) continue;
				CharacterInfo[] table = font.characterInfo;
				int[] t = mesh.GetTriangles(s);
				for (int i = 0; i + 5 < t.Length; i += 6)		// a glyph: the quad (0, 1, 2) (2, 3, 0)
				{
					int q = t[i];
					Vector2 mid = (uv[q] + uv[q + 1] + uv[q + 2] + uv[q + 3]) / 4f;
					foreach (CharacterInfo ci in table.Where(ci => ci.uv.Contains(mid)).Take(1))
						glyphs.Add(((int)Math.Round(v[q].y), v[q].x, v[q + 1].x, (char)ci.index));
				}
			}
		}
		// A glyph drawn again within 3 pixels (a shadow or an outline) is one glyph.
		glyphs = glyphs.Where((g, i) => !glyphs.Take(i).Any(h => h.c == g.c && Math.Abs(h.y - g.y) <= 3 && Math.Abs(h.x - g.x) <= 3)).ToList();
		foreach (var row in glyphs.GroupBy(g => g.y).OrderBy(r => r.Key))
		{
			string line = "";
			float right = float.MaxValue;
			foreach (var g in row.OrderBy(g => g.x))
			{
				if (g.x - right > 14) line += "  ";		// a gap wider than half a glyph parts two texts on one row
				line += g.c;
				right = g.r;
			}
			lines.Add((line, (int)Math.Round(row.Min(g => g.x)), row.Key));
		}
		return lines;
	}

	static List<AudioClip> s_Shots = new List<AudioClip>();
	static AudioClip s_Music;

	/// <summary>The sounds the last frame started: the one-shots on "SEObject" and new music on "Main Camera", by clip name.</summary>
	public static List<string> Sounds()
	{
		Transform cam = GameObject.Find("Main Camera").transform;
		List<AudioClip> shots = cam.Find("SEObject").GetComponent<AudioSource>().oneShots.ToList();
		int k = 0;
		while (k < shots.Count && k < s_Shots.Count && shots[k] == s_Shots[k]) k++;
		var names = shots.Skip(k).Select(c => c.name).ToList();
		s_Shots = shots;
		AudioSource music = cam.GetComponent<AudioSource>();
		if (music.isPlaying && music.clip != s_Music) names.Add(music.clip.name);
		s_Music = music.isPlaying ? music.clip : null;
		return names;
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

	/// <summary>The uGUI screen open (uGUIMenu.MenuID) and its texts on show, as part=text ("" when none is open).</summary>
	public static string Ui()
	{
		if (!uGUI.uGUIMenu.ActiveFlag) return "";
		var texts = uGUI.uGUIMenu.Main.GetComponentsInChildren<UnityEngine.UI.Text>().Where(t => !string.IsNullOrEmpty(t.text));
		return $" | ui: {uGUI.uGUIMenu.MenuID} {string.Join(" ", texts.Select(t => t.name + "=" + t.text.Replace("\n", "/")))}";
	}

	/// <summary>A tap on the part NAME of the uGUI screen (the object of that name, or its copy), the k-th of that name for
	/// NAME#k: the screens' prefabs, whose layout would place the parts on the screen, are engine assets the project lacks.</summary>
	public static void TapUi(string name)
	{
		string[] nk = name.Split('#');
		int k = nk.Length > 1 ? int.Parse(nk[1]) : 0;
		var parts = uGUI.uGUIMenu.Main?.GetComponentsInChildren<Transform>().Where(t => t.name == nk[0] || t.name == nk[0] + "(Clone)").ToList();
		if (parts != null && k < parts.Count) PointerInjector.Click(parts[k].gameObject);		// a part not on screen: the tap meets nothing
	}
}
