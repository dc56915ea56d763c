// Stand-in for the engine's UI (Canvas, UIVertex, TextAnchor and UnityEngine.UI: Graphic, Text, Image, RawImage, Selectable, InputField, Scrollbar, ScrollRect, CanvasScaler, layout groups): the widgets keep their values, selection and navigation work, nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft = 0,
		UpperCenter = 1,
		UpperRight = 2,
		MiddleLeft = 3,
		MiddleCenter = 4,
		MiddleRight = 5,
		LowerLeft = 6,
		LowerCenter = 7,
		LowerRight = 8,
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Vector3 normal;
		public Color32 color;
		public Vector2 uv0;

		public static UIVertex simpleVert = new UIVertex
		{
			position = Vector3.zero,
			normal = new Vector3(0f, 0f, -1f),
			color = new Color32(255, 255, 255, 255),
			uv0 = Vector2.zero,
		};
	}

	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera;
	}
}

namespace UnityEngine.UI
{
	// The vertices and triangles a graphic builds in OnPopulateMesh.
	public class VertexHelper
	{
		readonly List<UIVertex> m_Verts = new List<UIVertex>();
		readonly List<int> m_Indices = new List<int>();

		public void Clear()
		{
			m_Verts.Clear();
			m_Indices.Clear();
		}

		void AddVert(UIVertex v)
		{
			m_Verts.Add(v);
		}

		void AddTriangle(int idx0, int idx1, int idx2)
		{
			m_Indices.Add(idx0);
			m_Indices.Add(idx1);
			m_Indices.Add(idx2);
		}

		// Four corners in order; two triangles (0,1,2) and (2,3,0).
		public void AddUIVertexQuad(UIVertex[] verts)
		{
			int start = m_Verts.Count;
			for (int i = 0; i < 4; i++) AddVert(verts[i]);
			AddTriangle(start, start + 1, start + 2);
			AddTriangle(start + 2, start + 3, start);
		}
	}

	// A graphic keeps colour, material and texture; a change marks it dirty (the canvas that would rebuild its
	// mesh through OnPopulateMesh draws nothing here).
	public abstract class Graphic : UIBehaviour
	{
		static Material s_DefaultUI;
		static Texture2D s_WhiteTexture;

		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;

		protected bool verticesDirty { get; private set; }
		protected bool materialDirty { get; private set; }

		static Material defaultMaterial
		{
			get { return s_DefaultUI ?? (s_DefaultUI = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }); }
		}

		public virtual Color color
		{
			get { return m_Color; }
			set
			{
				if (m_Color == value) return;
				m_Color = value;
				SetVerticesDirty();
			}
		}

		public virtual Material material
		{
			get { return m_Material != null ? m_Material : defaultMaterial; }
			set
			{
				if (m_Material == value) return;
				m_Material = value;
				SetMaterialDirty();
			}
		}

		// The engine's plain white texture when a graphic has none.
		public virtual Texture mainTexture
		{
			get { return s_WhiteTexture ?? (s_WhiteTexture = new Texture2D(4, 4) { name = "UnityWhite" }); }
		}

		public RectTransform rectTransform { get { return transform as RectTransform; } }

		public virtual void SetAllDirty()
		{
			SetVerticesDirty();
			SetMaterialDirty();
		}

		public virtual void SetVerticesDirty() { verticesDirty = true; }
		public virtual void SetMaterialDirty() { materialDirty = true; }

		protected override void OnEnable()
		{
			base.OnEnable();
			SetAllDirty();
		}

		/// <summary>
		/// The base mesh here is only cleared, unlike Unity, whose Graphic fills it with one quad
		/// over the rect in its colour.
		/// </summary>
		protected virtual void OnPopulateMesh(VertexHelper vh)
		{
			vh.Clear();
		}
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;
		Font m_Font;

		public virtual string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? string.Empty;
				if (m_Text == v) return;
				m_Text = v;
				SetVerticesDirty();
			}
		}

		public Font font
		{
			get { return m_Font; }
			set
			{
				if (m_Font == value) return;
				m_Font = value;
				SetAllDirty();
			}
		}

		public override Texture mainTexture
		{
			get { return m_Font != null && m_Font.material != null && m_Font.material.mainTexture != null ? m_Font.material.mainTexture : base.mainTexture; }
		}

		protected override void OnEnable()
		{
			base.OnEnable();
		}
	}

	public class Image : MaskableGraphic
	{
		Sprite m_Sprite;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				if (m_Sprite == value) return;
				m_Sprite = value;
				SetAllDirty();
			}
		}

		public override Texture mainTexture
		{
			get { return m_Sprite != null && m_Sprite.texture != null ? m_Sprite.texture : base.mainTexture; }
		}

		// Sizes the rect to the sprite's pixel size.
		public virtual void SetNativeSize()
		{
			RectTransform rt = rectTransform;
			if (m_Sprite == null || rt == null) return;
			rt.anchorMax = rt.anchorMin;
			// The size here is the sprite's rect in pixels, unlike Unity, which divides it by the
			// image's pixels per unit.
			rt.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
			SetAllDirty();
		}
	}

	public class RawImage : MaskableGraphic
	{
		Texture m_Texture;

		public Texture texture
		{
			get { return m_Texture; }
			set
			{
				if (m_Texture == value) return;
				m_Texture = value;
				SetAllDirty();
			}
		}

		public override Texture mainTexture
		{
			get { return m_Texture != null ? m_Texture : base.mainTexture; }
		}
	}

	public struct Navigation
	{
		[Flags]
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4,
		}

		public Mode mode { get; set; }
		public Selectable selectOnUp { get; set; }
		public Selectable selectOnDown { get; set; }
		public Selectable selectOnLeft { get; set; }
		public Selectable selectOnRight { get; set; }

		public static Navigation defaultNavigation
		{
			get { return new Navigation { mode = Mode.Automatic }; }
		}
	}

	// Selection and key navigation: explicit neighbours, or (automatic) the nearest selectable in the
	// direction of the move.
	public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		Navigation m_Navigation = Navigation.defaultNavigation;
		Graphic m_TargetGraphic;
		bool m_Interactable = true;

		protected bool isPointerInside { get; private set; }
		protected bool isPointerDown { get; private set; }
		protected bool hasSelection { get; private set; }

		static List<Selectable> ActiveSelectables()
		{
			List<Selectable> found = new List<Selectable>();
			foreach (Component c in EngineLoop.AllComponents)
			{
				Selectable s = c as Selectable;
				if (s != null && s.IsActive()) found.Add(s);
			}
			return found;
		}

		public Navigation navigation
		{
			get { return m_Navigation; }
			set { m_Navigation = value; }
		}

		// The graphic on the same object unless one was set (as the editor fills it in when the component is added).
		public Graphic targetGraphic
		{
			get { return m_TargetGraphic != null ? m_TargetGraphic : (m_TargetGraphic = GetComponent<Graphic>()); }
			set { m_TargetGraphic = value; }
		}

		public Image image
		{
			get { return targetGraphic as Image; }
			set { m_TargetGraphic = value; }
		}

		/// <summary>
		/// Only the component's own flag counts here, unlike Unity, where a CanvasGroup above that
		/// disallows interaction also makes it false.
		/// </summary>
		public virtual bool IsInteractable()
		{
			return m_Interactable;
		}

		public virtual void Select()
		{
			EventSystem es = EventSystem.current;
			if (es == null || es.alreadySelecting) return;
			es.SetSelectedGameObject(gameObject);
		}

		public virtual Selectable FindSelectableOnLeft()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnLeft;
			return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.left) : null;
		}

		public virtual Selectable FindSelectableOnRight()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnRight;
			return (m_Navigation.mode & Navigation.Mode.Horizontal) != 0 ? FindSelectable(transform.rotation * Vector3.right) : null;
		}

		public virtual Selectable FindSelectableOnUp()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnUp;
			return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.up) : null;
		}

		public virtual Selectable FindSelectableOnDown()
		{
			if (m_Navigation.mode == Navigation.Mode.Explicit) return m_Navigation.selectOnDown;
			return (m_Navigation.mode & Navigation.Mode.Vertical) != 0 ? FindSelectable(transform.rotation * Vector3.down) : null;
		}

		// The active, interactable selectable whose centre lies most nearly ahead and closest.
		public Selectable FindSelectable(Vector3 dir)
		{
			// Distances here run from this object's pivot to the others' pivots, unlike Unity,
			// which measures from the edge of this rect toward the centres of the other rects.
			dir = dir.normalized;
			Vector3 from = transform.position;
			float best = float.NegativeInfinity;
			Selectable bestPick = null;
			foreach (Selectable s in ActiveSelectables())
			{
				if (s == this || !s.IsInteractable() || s.navigation.mode == Navigation.Mode.None) continue;
				Vector3 to = s.transform.position - from;
				float dot = Vector3.Dot(dir, to);
				if (dot <= 0f) continue;
				float score = dot / to.sqrMagnitude;
				if (score > best)
				{
					best = score;
					bestPick = s;
				}
			}
			return bestPick;
		}

		void Navigate(AxisEventData eventData, Selectable sel)
		{
			if (sel != null && sel.IsActive()) eventData.selectedObject = sel.gameObject;
		}

		public virtual void OnMove(AxisEventData eventData)
		{
			switch (eventData.moveDir)
			{
				case MoveDirection.Right: Navigate(eventData, FindSelectableOnRight()); break;
				case MoveDirection.Up: Navigate(eventData, FindSelectableOnUp()); break;
				case MoveDirection.Left: Navigate(eventData, FindSelectableOnLeft()); break;
				case MoveDirection.Down: Navigate(eventData, FindSelectableOnDown()); break;
			}
		}

		// A left press selects this object (when it can be navigated to).
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			if (IsInteractable() && m_Navigation.mode != Navigation.Mode.None && EventSystem.current != null)
			{
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			}
			// The pointer and selection handlers in this stub only set flags, unlike Unity, which
			// also changes the target graphic's state (tint, sprite swap or animation).
			isPointerDown = true;
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			isPointerDown = false;
		}

		public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
		public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }
		public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
		public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }
	}

	// A text entry field: keeps its text; selecting it (or ActivateInputField) gives it the focus.
	public class InputField : Selectable
	{
		string m_Text = string.Empty;

		public bool isFocused { get; private set; }

		public class SubmitEvent : UnityEngine.Events.UnityEvent<string> { }

		/// <summary>Called with the text when the user ends an edit (the keyboard closed).</summary>
		public SubmitEvent onEndEdit { get; } = new SubmitEvent();

		public string text
		{
			get { return m_Text; }
			// Only null is replaced here, unlike Unity, whose setter also applies the field's
			// character limit and validation and raises onValueChanged.
			set { m_Text = value ?? string.Empty; }
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable()) return;
			// The focus is taken at once here, unlike Unity, where isFocused becomes true only on
			// the field's next update.
			isFocused = true;
		}

		public override void OnSelect(BaseEventData eventData)
		{
			base.OnSelect(eventData);
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			isFocused = false;
			base.OnDeselect(eventData);
		}

		/// <summary>The user types TEXT on the keyboard over the field and closes it: the text is set and the edit ends.</summary>
		public void Type(string typed)
		{
			text = typed;
			isFocused = false;
			onEndEdit.Invoke(text);
		}
	}

	public class Scrollbar : Selectable
	{
	}

	// Dragging moves the content by the pointer's travel (on the allowed axes).
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		Vector2 m_PointerStart;
		Vector2 m_ContentStart;
		bool m_Dragging;

		public RectTransform content;
		public bool horizontal = true;
		public bool vertical = true;

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || content == null) return;
			m_PointerStart = eventData.position;
			m_ContentStart = content.anchoredPosition;
			m_Dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
			// Screen travel is added unchanged here, unlike Unity, which converts the pointer into
			// the viewport's local space and applies elasticity and inertia.
			Vector2 travel = eventData.position - m_PointerStart;
			Vector2 pos = m_ContentStart + travel;
			if (!horizontal) pos.x = content.anchoredPosition.x;
			if (!vertical) pos.y = content.anchoredPosition.y;
			content.anchoredPosition = pos;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left) return;
			m_Dragging = false;
		}
	}

	public class CanvasScaler : UIBehaviour
	{
		/// <summary>
		/// These values are only kept here, unlike Unity, where CanvasScaler sets the canvas's
		/// scale factor.
		/// </summary>
		public float scaleFactor = 1f;
		public float matchWidthOrHeight;
	}

	public abstract class LayoutGroup : UIBehaviour
	{
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing;
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
	}
}
