using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace uGUI
{
	/// <summary>
	/// The menus' prefabs (PrefabData.uGUIMenu, Status_TOP, Soubi_TOP, GrowthBoard_TOP, TextInput and the parts the
	/// menus clone: tab, page, node and line objects) are engine assets that the project does not hold; Resources
	/// gives a blank object for each. A copy that lacks the component asked for gets it here, and with it every part
	/// the component links in its serialized fields, as the prefab holds them: a child object carrying the linked
	/// component (a blank object for a linked object or template, a placeholder for a sprite or texture). A prefab
	/// that has the component is used as it is.
	/// </summary>
	public static class PrefabParts
	{
		// Lengths of the linked arrays and lists that the code indexes past 4 (4 elsewhere: SoubiMenu's pages of 4,
		// the 4 weapon parameters, the 4 highlight steps of uGUIMenu.Anim): StatusMenu pages its skills by 5;
		// BoardObject.Init reads LineImage[type + 3] for 3 types; RebornObject.Init shows the node and its 6
		// neighbours with their 6 links; TabButton.Init takes the picture of character ID, and IDs run to 8
		// (SoubiMenu.Index "キャラID(0 ~ 8)").
		static readonly Dictionary<string, int> s_Length = new Dictionary<string, int>
		{
			{ "StatusMenu.m_SkillButtons", 5 }, { "BoardObject.LineImage", 6 }, { "RebornObject.Nodes", 7 },
			{ "RebornObject.Lines", 6 }, { "uGUIMenu.m_CharaImage", 9 },
		};

		// Linked objects whose own component the code reads: uGUIMenu.Awake the canvas's scaler, SlideBox the
		// layout group of its page icons; cam_set the camera of the object it flies (ViewportPointToRay, fieldOfView).
		static readonly Dictionary<string, Type> s_With = new Dictionary<string, Type>
		{
			{ "uGUIMenu.m_Canvas", typeof(CanvasScaler) }, { "SlideBox.m_PageIconList", typeof(HorizontalLayoutGroup) },
			{ "cam_set.now_cam_obj", typeof(Camera) },
		};

		// Parts that are a subclass of the linked type: SoubiMenu.ChangeCharacter gives Buttons[0] the weapon
		// (SetData(WeaponData)), which only a WeaponButton shows.
		static readonly Dictionary<string, Type> s_Kind = new Dictionary<string, Type>
		{
			{ "SoubiMenu.Buttons0", typeof(WeaponButton) },
		};

		// Parts that stand inside a window the code shows and hides (SetActive), so that they go with it: the growth board's
		// open dialog and reborn window, the equipment's and the name entry's confirm dialogs, the status's name dialog; the
		// equipment's slots and its Auto and All buttons (the auto button's text too) in its top (m_TOPMenu), and its list
		// buttons in their list (SlideBox.Init shows it, Remove hides it); the status's top (what ChangeCharacter shows, the
		// name and skill buttons it selects) in m_StatusWindow, which the skill page hides, and the skill buttons in their list.
		static readonly Dictionary<string, string> s_In = new Dictionary<string, string>
		{
			{ "SoubiMenu.Buttons", "m_TOPMenu" }, { "SoubiMenu.AutoButton", "m_TOPMenu" }, { "SoubiMenu.AllButton", "m_TOPMenu" },
			{ "SoubiMenu.m_AutoButtonText", "m_TOPMenu" }, { "SoubiMenu.m_WeaponButtons", "m_WeaponMenu" }, { "SoubiMenu.m_ItemButtons", "m_ItemMenu" },
			{ "GrowthBoardMenu.m_OpenText", "m_OpenDialog" }, { "GrowthBoardMenu.m_OpenSubmit", "m_OpenDialog" },
			{ "GrowthBoardMenu.m_OpenCancel", "m_OpenDialog" }, { "GrowthBoardMenu.m_Reborn", "m_RebornWindow" },
			{ "GrowthBoardMenu.m_RebornButtons", "m_RebornWindow" }, { "SoubiMenu.Dialog_Submit", "Dialog" },
			{ "SoubiMenu.Dialog_Cancel", "Dialog" }, { "SoubiMenu.Dialog_Text", "Dialog" },
			{ "TextInputMenu.m_DialogSubmit", "m_Dialog" }, { "TextInputMenu.m_DialogCancel", "m_Dialog" },
			{ "TextInputMenu.m_DialogText", "m_Dialog" }, { "StatusMenu.m_TextInput", "m_NameDialog" },
			{ "StatusMenu.m_InputText", "m_NameDialog" }, { "StatusMenu.m_NameOKButton", "m_NameDialog" },
			{ "StatusMenu.m_StatusDrawer", "m_StatusWindow" }, { "StatusMenu.m_HPGauge", "m_StatusWindow" }, { "StatusMenu.m_MPGauge", "m_StatusWindow" },
			{ "StatusMenu.m_ItemIcon", "m_StatusWindow" }, { "StatusMenu.m_EquipName", "m_StatusWindow" }, { "StatusMenu.m_WepIcon", "m_StatusWindow" },
			{ "StatusMenu.m_WepParam", "m_StatusWindow" }, { "StatusMenu.m_NameButton", "m_StatusWindow" },
			{ "StatusMenu.m_SkillButton", "m_StatusWindow" }, { "StatusMenu.m_CharaImage", "m_StatusWindow" },
			{ "StatusMenu.m_SkillButtons", "m_SkillMenu" },
		};

		// Windows that the prefab holds hidden until the code shows them (SetActive(true) when asked, SlideBox.Init).
		static readonly string[] s_Hidden = { "SoubiMenu.Dialog", "SoubiMenu.m_WeaponMenu", "SoubiMenu.m_ItemMenu", "StatusMenu.m_SkillMenu", "StatusMenu.m_NameDialog", "TextInputMenu.m_Dialog" };

		// Handlers that the prefab joins to a part's end of edit: the status's name field to StatusMenu.OnTextInputEndEdit.
		static readonly Dictionary<string, string> s_EndEdit = new Dictionary<string, string> { { "StatusMenu.m_TextInput", "OnTextInputEndEdit" } };

		// Links that the code sets itself before it reads them: the selected button, a tab's list, the sliding panel.
		static readonly string[] s_SetByCode = { "m_SelectButton", "SelectTab", "tabList", "m_Panel" };

		/// <summary>
		/// The component T of o, a copy of a prefab; when o is a blank copy, T is added with its parts (the object
		/// stays inactive meanwhile, so Awake sees the parts).
		/// </summary>
		public static T Get<T>(GameObject o) where T : Component
		{
			T c = o.GetComponent<T>();
			if (c != null || typeof(T).IsAbstract)
			{
				return c;
			}
			bool active = o.activeSelf;
			o.SetActive(false);
			if (o.GetComponent<RectTransform>() == null)
			{
				o.AddComponent<RectTransform>();
			}
			c = (T)Add(o, typeof(T), new List<Type>());
			o.SetActive(active);
			return c;
		}

		/// <summary>The effects' description: for each effect prefab, by its name (RENTALIN.TEXT.no2209 + number), the
		/// components of its objects ("" the object itself, else a child of that name) and their tables.</summary>
		public const string EFFECT_PATH = "Effect/EffectPrefab";

		/// <summary>
		/// The effect prefabs (gameSystem.efe_obj_make) are engine assets that the project does not hold either: a blank
		/// copy o of the prefab name gets the components that EFFECT_PATH describes, filled with their tables, and the
		/// parts they link, as Get builds a menu (the object stays inactive meanwhile, so Awake sees its tables).
		/// </summary>
		public static void Effect(GameObject o, string name)
		{
			var data = Resources.Load<TextAsset>(EFFECT_PATH);
			JSONObject effect = data == null ? null : new JSONObject(data.text).GetField(name);
			if (effect == null || o.GetComponents<Component>().Length > 1)
			{
				return;
			}
			bool active = o.activeSelf;
			o.SetActive(false);
			foreach (string child in effect.keys)
			{
				GameObject part = o;
				if (child != "")
				{
					part = new GameObject(child);
					part.transform.SetParent(o.transform, false);
				}
				JSONObject parts = effect.GetField(child);
				foreach (string kind in parts.keys)
				{
					Type type = typeof(PrefabParts).Assembly.GetType(kind) ?? typeof(Component).Assembly.GetType("UnityEngine." + kind);
					JsonUtility.FromJsonOverwrite(parts.GetField(kind).ToString(), Add(part, type, new List<Type>()));
				}
			}
			o.SetActive(active);
		}

		static Component Add(GameObject o, Type type, List<Type> building)
		{
			// A button's own picture is the Image beside it (Selectable.image), and its neighbours are the ones the
			// code links (SetLeft, SetUp ...), as a prefab's buttons are set.
			if (typeof(Selectable).IsAssignableFrom(type) && o.GetComponent<Graphic>() == null)
			{
				o.AddComponent<Image>();
			}
			Component c = o.AddComponent(type);
			var s = c as Selectable;
			if (s != null)
			{
				var n = s.navigation;
				n.mode = Navigation.Mode.Explicit;
				s.navigation = n;
			}
			building.Add(type);
			for (Type t = type; t != null && t.Assembly == typeof(PrefabParts).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || Array.IndexOf(s_SetByCode, f.Name) >= 0)
					{
						continue;
					}
					string key = t.Name + "." + f.Name;
					Type ft = f.FieldType;
					if (ft.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(ft.GetElementType()) && f.GetValue(c) == null)
					{
						f.SetValue(c, Parts(c, key, ft.GetElementType(), building));
					}
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && s_Length.ContainsKey(key))
					{
						var list = (IList)Activator.CreateInstance(ft);
						foreach (object p in Parts(c, key, ft.GetGenericArguments()[0], building))
						{
							list.Add(p);
						}
						f.SetValue(c, list);
					}
					else if (typeof(UnityEngine.Object).IsAssignableFrom(ft) && (UnityEngine.Object)f.GetValue(c) == null)
					{
						f.SetValue(c, Part(c, key, ft, building));
					}
				}
			}
			building.Remove(type);
			return c;
		}

		static Array Parts(Component owner, string key, Type type, List<Type> building)
		{
			int length;
			var parts = Array.CreateInstance(type, s_Length.TryGetValue(key, out length) ? length : 4);
			for (int i = 0; i < parts.Length; i++)
			{
				parts.SetValue(Part(owner, key + i, type, building), i);
			}
			return parts;
		}

		static object Part(Component owner, string key, Type type, List<Type> building)
		{
			string name = key.Substring(key.IndexOf('.') + 1);
			if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
			{
				// A sprite, texture ...: the placeholder that Resources gives for art the project does not hold.
				return typeof(ScriptableObject).IsAssignableFrom(type) ? null : Resources.Load("uGUI/" + key, type);
			}
			Type kind;
			if (s_Kind.TryGetValue(key, out kind))
			{
				type = kind;
			}
			if (type.IsAbstract || building.Contains(type))
			{
				return null;
			}
			var o = new GameObject(name);
			o.AddComponent<RectTransform>();
			o.SetActive(Array.IndexOf(s_Hidden, key) < 0);
			string field = key.TrimEnd("0123456789".ToCharArray()), window;
			object w = owner;
			if (s_In.TryGetValue(field, out window))
			{
				// A window declared after its parts is built first.
				FieldInfo wf = owner.GetType().GetField(window, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				w = wf.GetValue(owner) ?? Part(owner, wf.DeclaringType.Name + "." + window, wf.FieldType, building);
				wf.SetValue(owner, w);
			}
			o.transform.SetParent(w is GameObject ? ((GameObject)w).transform : ((Component)w).transform, false);
			Type with;
			if (s_With.TryGetValue(field, out with))
			{
				o.AddComponent(with);
			}
			if (type == typeof(GameObject))
			{
				return o;
			}
			if (type == typeof(Transform) || type == typeof(RectTransform))
			{
				return o.transform;
			}
			Component part = Add(o, type, building);
			string handler;
			if (s_EndEdit.TryGetValue(key, out handler))
			{
				var call = (Action)Delegate.CreateDelegate(typeof(Action), owner, handler);
				((InputField)part).onEndEdit.AddListener(_ => call());
			}
			return part;
		}
	}
}
