/*
 * Draws one cell of a texture laid out as a grid as a single quad, with width and height as its
 * half-sizes; id chooses the cell, and a negative id hides the object and draws nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace uGUI
{
	/// <summary>
	/// 武器アイコンを画像を分割で使うやつ
	/// </summary>
	public class SplitImage : MaskableGraphic
	{
		[SerializeField]
		private Texture m_texture;

		public int id;

		[SerializeField]
		private float width;
		
		[SerializeField]
		private float height;

		public override Texture mainTexture { get { return m_texture;} }

		[SerializeField]
		private Vector2 Spacing;

		[SerializeField]
		private Vector2 uv;

		[SerializeField]
		private int m_Row = 1;
		
		[SerializeField]
		private int m_Column = 1;

		[SerializeField]
		private float offsetY;

		private Vector2 GetOffSet(int index)
		{
			// m_Row is the number of cells per row, and rows count from the top: with m_Row 4,
			// m_Column 2 and index 5, the column is 1 and indexH is 2 - (1 + 1) = 0, the bottom
			// row in UV space.
			int indexW = index % m_Row;
			int indexH = m_Column - (index / m_Row + 1);

			return new Vector2(indexW * uv.x,indexH * uv.y + offsetY);
		}

		public void Set(int id)
		{
			this.id = id;
			gameObject.SetActive(id >= 0);
			// Marks the graphic dirty so that OnPopulateMesh rebuilds the quad for the new id.
			SetAllDirty();
		}

		protected UIVertex[] GetImage(int index, Vector3 pos)
		{
			Vector2 offSet = GetOffSet(index);

			var add0 = UIVertex.simpleVert;
			add0.position = pos + new Vector3(-width, height, 0);
			add0.uv0 = offSet + new Vector2(0, uv.y);
			add0.color = color;

			var add1 = UIVertex.simpleVert;
			add1.position = pos + new Vector3(width, height, 0);
			add1.uv0 = offSet + new Vector2(uv.x , uv.y);
			add1.color = color;

			var add2 = UIVertex.simpleVert;
			add2.position = pos + new Vector3(width, -height, 0);
			add2.uv0 = offSet + new Vector2(uv.x, 0);
			add2.color = color;

			var add3 = UIVertex.simpleVert;
			add3.position = pos + new Vector3(-width, -height, 0);
			add3.uv0 = offSet + new Vector2(0, 0);
			add3.color = color;

			// The vertices are listed bottom-left, bottom-right, top-right, top-left for
			// AddUIVertexQuad.
			return new[] { add3, add2, add1, add0 };
		}
		
		protected override void OnPopulateMesh(VertexHelper vh)
		{
			
			vh.Clear();
			
			if (id < 0) return;
			
			vh.AddUIVertexQuad(GetImage(id, Vector3.zero));
		}

	}
}
