/*
 * Runs a menu layer on a uGUI canvas through one uGUIMenu component that publishes itself as Main
 * in Awake; most static properties read or write that instance's fields, so they need Main set.
 * ChangeMenu builds a menu from a prefab with uGUIObject.Create, parents it under the canvas and
 * calls Init, and the back, flick and tab hooks forward to that current menu. Run and
 * OnPointerDown put the EventSystem back on SelectButton when nothing is selected, and the
 * AnimButton and AnimTab setters cancel the previous fade. uGUIObject adds prefab loading,
 * full-width digit formatting and an ease-in-out interpolation.
 */
using uGUI;
using Boomlagoon.TextFx.JSON;
using static gameSystem;

using Project3D;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;


namespace uGUI
{
	// 画像を徐々に非表示に
	public interface IFadeAnimation
	{
		void FadeAnimation(int count);
		void FadeCancel();
	}

	// 選択情報を徐々にグレーに
	public interface IGrayDown
	{
		void GrayDown();
		void GrayDownCancel();
	}

	public enum MenuID
	{
		GrowthBoard_TOP,
		GrowthBoard_Reborn,
		GrowthBoard_Open,
		GrowthBoard_Script,
		Soubi_TOP,
		Soubi_Wep,
		Soubi_Amr,
		Soubi_Acc,
		Soubi_Acc2,
		Status_TOP,
		Status_Skill,
		TextInput,
	}

	public enum POINT
	{
		NONE = -1,
		START = 0,
		STR = 1,
		VIT = 2,
		INT = 3,
		SPD = 4,
		HP = 5,
		MP = 6,
		WEP = 7,
		FIRE = 8,
		WATER = 9,
		WIND = 10,
		LIGHT = 11,
		SCRIPT = 12,
		SCRIPT2 = 13,
		ITEM = 14,

		/// <summary>
		/// FIREUP to LIGHTUP (16 to 19) are FIRE to LIGHT (8 to 11) plus 8.
		/// </summary>
		UP = 15,
		FIREUP = 16,
		WATERUP = 17,
		WINDUP = 18,
		LIGHTUP = 19,

		// 転生リセット用
		Reset = 20,

		// Ends of the skill range (POINTExtentions.isSkill). Evidence: isNotUse needs an element stone's node to be
		// isSkill and isElement, Node.Reborn turns skill nodes into FIRE/WATER/WIND, and STR..MP, SCRIPT and ITEM
		// take their own branches before the skill ones, so the skill types are FIRE..LIGHT.
		FIRE_IF = FIRE,
		SVITAL = LIGHT,
	}

	/// <summary>
	/// No member is 0, which PlaySound depends on: the static int SoundID at 0 means no sound is
	/// queued.
	/// </summary>
	public enum SoundID
	{
		Cursor = 2,
		Submit = 1,
		Cancel = 3,
		Effect = 4,
	}

	public class uGUIMenu : MonoBehaviour
	{
		public static gameSystem.GameLib app
		{
			get
			{
				return Glb.Wk.game_system.gameLibWork;
			}
		}

		/// <summary>
		/// The only property here that copes with a missing Main; the other static properties
		/// dereference Main and throw NullReferenceException while it is null, before Awake or
		/// after Reset.
		/// </summary>
		public static bool ActiveFlag { get { return Main != null; } }

		public static bool CockDrawFlag
		{
			get
			{
				return Main.m_CockDrawFlag;
			}
			set { Main.m_CockDrawFlag = value; }
		}

		[SerializeField]
		private float cX, cY;

		[SerializeField]
		private bool m_CockDrawFlag;

		public static bool SwaipeFlag;

		public static void UnloadResources()
		{
		}

		public static bool Enabled { get { return Main.gameObject.activeSelf; } set { Main.gameObject.SetActive(value); } }

		[SerializeField]
		private int m_Index;

		public static int Index { get { return Main.m_Index; } set { Main.m_Index = value; } }

		[SerializeField]
		private List<CharaStatus> m_Chara;

		public static List<CharaStatus> Chara { get { return Main.m_Chara; } set { Main.m_Chara = value; } }

		[SerializeField]
		private Transform m_Canvas;

		[SerializeField]
		private bool m_KeyMode;

		public static bool KeyMode
		{
			get
			{
				// For these six menus KeyMode reads true whatever m_KeyMode holds; the setter
				// still writes m_KeyMode, which shows again once MenuID moves to another menu.
				switch (MenuID)
				{
					case MenuID.Soubi_Wep:
					case MenuID.Soubi_Amr:
					case MenuID.Soubi_Acc:
					case MenuID.Soubi_Acc2:
					case MenuID.GrowthBoard_Reborn:
					case MenuID.Status_Skill:
						return true;

					default:
						return Main.m_KeyMode;
				}
			}
			set { Main.m_KeyMode = value; }
		}

		public static bool KeyLock;

		public static int SoundID;

		// SE再生は同時に1個までにする
		public static void PlaySound(SoundID se)
		{
			// The first request wins: PlaySound(Cursor) stores 2, and a PlaySound(Submit) made
			// before SoundID is back at 0 is dropped.
			if (SoundID == 0)
			{
				SoundID = (int)se;
			}
		}

		public static uGUIMenu Main;
		public static MenuID MenuID;
		private BaseMenu m_Menu;

		private CanvasScaler Scaler;

		void Awake()
		{
			// If a second uGUIMenu wakes, it replaces this one as Main.
			Main = this;

			float W = (float)Glb.Wk.main_camear.pixelWidth / (float)Glb.Wk.game_system.screen_width;
			float H = (float)Glb.Wk.main_camear.pixelHeight / (float)Glb.Wk.game_system.screen_height;

			Scaler = m_Canvas.GetComponent<CanvasScaler>();

			// The smaller ratio is used so the canvas, laid out for screen_width by screen_height,
			// fits the camera on both axes; a 1920x1080 camera over a 960x640 layout gives W 2 and
			// H 1.6875, so the scale is 1.6875.
			Scaler.scaleFactor = W < H ? W : H;
		}

		void Update()
		{
			// Recomputed every frame so the scale follows changes in camera pixel size.
			float W = (float)Glb.Wk.main_camear.pixelWidth / (float)Glb.Wk.game_system.screen_width;
			float H = (float)Glb.Wk.main_camear.pixelHeight / (float)Glb.Wk.game_system.screen_height;

			Scaler.scaleFactor = W < H ? W : H;
		}

		public static BaseMenu Menu { get { return Main.m_Menu; } set { Main.m_Menu = value; } }

		public Sprite[] m_Anim;
		public Sprite[] m_TabImage;
		public Sprite[] m_CharaImage;

		public static Sprite[] Anim { get { return Main.m_Anim; } }
		public static Sprite[] TabImage { get { return Main.m_TabImage; } }
		public static Sprite[] CharaImage { get { return Main.m_CharaImage; } }

		public static void ChangeMenu(MenuID menu)
		{
			// IDs with no case here, such as Soubi_Wep or Status_Skill, create nothing, so Menu
			// keeps its current object and the steps below re-parent and re-Init it; if Menu is
			// still null, they throw.
			switch (menu)
			{
				case MenuID.Status_TOP:
					Menu = uGUIObject.Create<StatusMenu>(PrefabData.Status_TOP);
					break;

				case MenuID.TextInput:
					Menu = uGUIObject.Create<TextInputMenu>(PrefabData.TextInput);
					break;

				default:
					switch (menu)
					{
						case MenuID.GrowthBoard_TOP:
							Menu = uGUIObject.Create<GrowthBoardMenu>(PrefabData.GrowthBoard_TOP);
							break;

						case MenuID.Soubi_TOP:
							Menu = uGUIObject.Create<SoubiMenu>(PrefabData.Soubi_TOP);
							break;
					}
					break;
			}

			// Only GrowthBoard_TOP turns CockDrawFlag off.
			CockDrawFlag = !(menu == MenuID.GrowthBoard_TOP);
			MenuID = menu;

			// Passing false keeps the prefab's local layout relative to the canvas rather than its
			// world placement; Init runs only after the menu is parented.
			Menu.transform.SetParent(Main.m_Canvas, false);
			Menu.Init();
		}

		[SerializeField]
		private Selectable m_SelectButton;

		public static Selectable SelectButton { get { return Main.m_SelectButton; } set { Main.m_SelectButton = value; } }

		public static bool OnBackButton()
		{
			return Menu.onBackButton();
		}

		public static bool BackButtonFlag;

		public static void OnFlick(int dir)
		{
			// Ignored unless the current menu allows flicks; the coroutine runs on the menu, so
			// Unity stops it when that menu's object is destroyed or deactivated.
			if (!Menu.FlickFlag) return;
			Menu.StartCoroutine(Menu.OnFlick(dir));
		}

		public static void OnTabButton(int id)
		{
			Menu.onTabButton(id);
		}

		public static void Delete()
		{
			// Main is left set; Unity's overloaded null check makes ActiveFlag false only once the
			// destroy takes effect at the end of the frame, whereas Reset clears Main at once.
			UnityEngine.Object.Destroy(Main.gameObject);
		}

		public static Selectable FlickPrevButton;

		public static void Run()
		{
			// In key mode the button's fade keeps running; otherwise it is cancelled.
			if (AnimButton != null && !KeyMode)
			{
				AnimButton.FadeCancel();
			}

			if (SelectButton == null) return;

			// SelectButton is selected only when the EventSystem has no selection, so an existing
			// selection is kept.
			if (EventSystem.current.currentSelectedGameObject == null)
			{
				EventSystem.current.SetSelectedGameObject(SelectButton.gameObject);
			}
		}

		[SerializeField]
		private IFadeAnimation m_AnimButton;
		[SerializeField]
		private IFadeAnimation m_AnimTab;

		public static IFadeAnimation AnimButton
		{
			get { return Main.m_AnimButton; }
			set
			{
				// The outgoing fade is cancelled before the swap, so a replaced button stops
				// fading; assigning the same object again also cancels its fade.
				if (Main.m_AnimButton != null)
				{
					Main.m_AnimButton.FadeCancel();
				}
				Main.m_AnimButton = value;
			}
		}
		public static IFadeAnimation AnimTab
		{
			get { return Main.m_AnimTab; }
			set
			{
				if (Main.m_AnimTab != null)
				{
					Main.m_AnimTab.FadeCancel();
				}
				Main.m_AnimTab = value;
			}
		}

		// タッチ操作でほしい挙動
		public void OnPointerDown()
		{
			if (SelectButton == null) return;

			if (EventSystem.current.currentSelectedGameObject == null)
			{
				EventSystem.current.SetSelectedGameObject(SelectButton.gameObject);
			}
		}

		public static void OnPointerDown(Selectable sel)
		{
			EventSystem.current.SetSelectedGameObject(sel.gameObject);
		}

		public static void Reset()
		{
			if (Main != null)
			{
				GameObject.Destroy(Main.gameObject);
			}
			Main = null;
		}

		public static T Load<T>(string name) where T : UnityEngine.Object
		{
			// A loaded asset bundle takes priority over Resources; "as T" gives null when the
			// asset is missing or not a T.
			if (GSYS.assetBundleResources != null)
			{
				return GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(name)) as T;
			}
			return Resources.Load<T>(name);
		}
	}

	public static class uGUIObject
	{
		public static T Create<T>(GameObject obj) where T : Component
		{
			// The clone is placed at the origin with no parent; callers parent it themselves, as
			// ChangeMenu does.
			var o = UnityEngine.Object.Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
			// The component of the prefab, or of a blank copy where the prefab (an engine asset) is absent.
			return PrefabParts.Get<T>(o);
		}

		public static T Create<T>(string path) where T : Component
		{
			GameObject res;
			// The hard casts throw InvalidCastException for an asset that isn't a GameObject, and
			// a missing asset leaves res null, so Instantiate fails.
			if (GSYS.assetBundleResources != null)
			{
				res = (GameObject)GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(path));
			}
			else
			{
				res = (GameObject)Resources.Load(path);
			}
			var o = UnityEngine.Object.Instantiate(res, Vector3.zero, Quaternion.identity) as GameObject;
			return PrefabParts.Get<T>(o);
		}

		public static T Create<T>(GameObject obj, Transform parent)
		{
			var o = UnityEngine.Object.Instantiate(obj, Vector3.zero, Quaternion.identity) as GameObject;
			o.transform.SetParent(parent, false);
			// This overload reads the component straight off the clone without PrefabParts, and T
			// has no Component constraint.
			return o.GetComponent<T>();
		}

		public static string Em(this int num, int len = 0)
		{
			// The minus flag tells the string overload to skip the leading '-' of num.ToString().
			return Em(num.ToString(), num < 0, len);
		}

		public static string Em(string str, bool minus, int len)
		{
			var emArray = new string[]
			{
				"０", "１", "２", "３", "４",
				"５", "６", "７", "８", "９"
			};
			var em = minus ? "-" : string.Empty;
			int index_base = minus ? 1 : 0;

			// Pads with full-width spaces up to len characters, counting the '-' in str's length
			// and placing the padding after the sign; Em(-12, 4) gives "-", one space, then the
			// full-width digits for 12.
			for (int i = str.Length; i < len; i++)
			{
				em += "　";
			}

			for (int i = index_base; i < str.Length; i++)
				em += emArray[str[i] - '0'];

			return em;
		}

		public static Vector3 EaseInOut(Vector3 start, Vector3 end, float count, float time)
		{
			var value = count / time;
			if (1f < value) { value = 1f; }
			// Smoothstep 3v²-2v³ of the clamped progress: count 0.25 over time 1 gives v 0.25 and
			// t 0.15625; v is capped at 1, so once count reaches time the result is exactly end.
			var t = value * value * (3f - 2f * value);
			return start * (1.0f - t) + end * t;
		}
	}
}
