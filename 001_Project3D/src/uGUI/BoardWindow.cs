using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace uGUI
{
	/// <summary>
	/// Window around the board's ScrollRect. It scales NodeParent with a two-finger pinch while
	/// PinchFlag is set, and tints its image for the selection fade.
	/// </summary>
	public class BoardWindow : Selectable, IFadeAnimation
	{
		[UnityEngine.SerializeField]
		private UnityEngine.UI.ScrollRect m_ScrollRect;

		[UnityEngine.SerializeField]
		private UnityEngine.Sprite[] LineImage;

		[UnityEngine.SerializeField]
		private UnityEngine.Transform NodeParent;

		public Action<int> onSubmit;

		UnityEngine.Vector2 mousePos;
		public bool PinchFlag = false;
		/// <summary>
		/// FadeAnimation indexes this table, so count must be 0 to 3.
		/// </summary>
		private float[] fade = new float[] { 0.25f, 0.5f, 0.75f, 0.5f };

		[UnityEngine.SerializeField]
		private float ZoomSpeed = 0.0005f;

		/// <summary>
		/// フェードアニメーション
		/// </summary>
		/// <param name="count">フレームカウント</param>
		public void FadeAnimation(int count)
		{
			image.color = new UnityEngine.Color(fade[count], fade[count], fade[count], 1);
		}

		/// <summary>
		/// アニメーション終了
		/// </summary>
		public void FadeCancel()
		{
			image.color = UnityEngine.Color.white;
		}


		/// <summary>
		/// 初期化
		/// </summary>
		public void Init()
		{
			// The ScrollRect is handed to NodeButton through a static field, shared by every node
			// button.
			NodeButton.rect = m_ScrollRect;
		}

		/// <summary>
        /// ボタンで選択された
        /// </summary>
        /// <param name="data">情報</param>
        public override void OnSelect(BaseEventData data)
		{
			// The previous button is deselected first so that only one button stays registered as
			// selected.
			if (uGUIMenu.SelectButton != null)
			{
				uGUIMenu.SelectButton.OnDeselect(data);
			}
			base.OnSelect(data);

			uGUIMenu.SelectButton = this;
			uGUIMenu.AnimButton = this;
		}

		/// <summary>
		/// submit
		/// </summary>
		/// <param name="data">情報</param>
		public void OnSubmit(BaseEventData data)
		{
			if (onSubmit != null)
			{
				// Always passes 0.
				onSubmit(0);
			}
		}

		private void Update()
        {
			if (PinchFlag == false)
            {
				return;
            }
			if (UnityEngine.Input.touchCount == 2)
			{
				// 両方の指の移動量に基づいてズームの速さを求める
				var t0 = UnityEngine.Input.GetTouch(0);
				var t1 = UnityEngine.Input.GetTouch(1);

				// Position minus deltaPosition is each finger's position in the previous frame, so
				// pinchDelta is the previous gap and touchesDelta the current gap.
				var t0Delta = t0.position - t0.deltaPosition;
				var t1Delta = t1.position - t1.deltaPosition;
				var pinchDelta = (t0Delta - t1Delta).magnitude;

				var touchesDelta = (t0.position - t1.position).magnitude;

				// 縮尺を変更
				var scale = NodeParent.localScale.x;
				// The step is the change in finger spacing times ZoomSpeed: fingers
				// moving from 100 to 110 pixels apart add (110 - 100) * 0.0005 = 0.005 to the
				// scale.
				scale += (touchesDelta - pinchDelta) * ZoomSpeed;
				scale = UnityEngine.Mathf.Clamp(scale, 1, 4);

				// Only x is read back, so x and y are kept equal, and z stays 1.
				NodeParent.localScale = new UnityEngine.Vector3(scale, scale, 1);
			}
		}
	}
}
