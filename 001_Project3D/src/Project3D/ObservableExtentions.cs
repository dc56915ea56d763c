using System;
using UnityEngine;
using UniRx;

namespace Project3D
{
	/// <summary>
	/// 更新ストリーム (1 回の更新ごとの経過時間) から時間で進む値を作る
	/// <para>どれも time 秒たつと最後の値を出して完了する (Subscribe の完了処理や ToYieldInstruction で待てる)</para>
	/// </summary>
	public static class ObservableExtentions
	{
		/// <summary>
		/// 0 より大きく 1 までの進み具合 (経過時間 / time)。time が 0 以下なら最初の更新で 1
		/// </summary>
		static IObservable<float> Progress(this IObservable<float> source, float time)
		{
			return Observable.Create<float>(observer =>
			{
				float elapsed = 0f;
				bool done = false;
				return source.Subscribe(dt =>
				{
					if (done) return;
					elapsed += dt;
					float t = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
					observer.OnNext(t);
					if (t >= 1f)
					{
						done = true;
						observer.OnCompleted();
					}
				}, observer.OnCompleted);
			});
		}

		/// <summary>
		/// 曲線の値 (横軸は 0〜1 の進み具合)
		/// </summary>
		public static IObservable<float> CurveStream(this IObservable<float> source, AnimationCurve curve, float time)
		{
			return source.Progress(time).Select(t => Evaluate(curve, t));
		}

		/// <summary>
		/// 0〜1 の値を a〜b に
		/// </summary>
		public static IObservable<float> Lerp(this IObservable<float> source, float a, float b)
		{
			return source.Select(t => a + (b - a) * t);
		}

		/// <summary>
		/// from から to へ (水平 XZ は horizontal、高さ Y は vertical の曲線で進む)
		/// </summary>
		public static IObservable<Vector3> Vector3Curve(this IObservable<float> source, Vector3 from, Vector3 to, float time, AnimationCurve horizontal, AnimationCurve vertical)
		{
			return source.Progress(time).Select(t =>
			{
				float h = Evaluate(horizontal, t);
				float v = Evaluate(vertical, t);
				return new Vector3(from.x + (to.x - from.x) * h, from.y + (to.y - from.y) * v, from.z + (to.z - from.z) * h);
			});
		}

		/// <summary>
		/// from から to へ曲線で進む
		/// </summary>
		public static IObservable<Vector3> Vector3Curve(this IObservable<float> source, Vector3 from, Vector3 to, float time, AnimationCurve curve)
		{
			return source.Vector3Curve(from, to, time, curve, curve);
		}

		/// <summary>
		/// 線分の始点から終点へ、point を制御点とする 2 次ベジェ曲線で進む (ジャンプの弧)
		/// </summary>
		public static IObservable<Vector3> Vector3Curve(this IObservable<float> source, Segment3 seg, Vector3 point, float time)
		{
			return source.Progress(time).Select(t => seg.Fraction(t, point));
		}

		/// <summary>
		/// 同じく 2 次ベジェ曲線。線分と制御点は更新ごとに読み直す (動く床へのジャンプ)
		/// </summary>
		public static IObservable<Vector3> Vector3Curve(this IObservable<float> source, Func<Segment3> seg, Func<Vector3> point, float time)
		{
			return source.Progress(time).Select(t => seg().Fraction(t, point()));
		}

		/// <summary>
		/// 1 回の更新ごとの移動量 (dir 方向)
		/// <para>曲線なしの等速なら毎回 speed、合計は speed × 更新回数。曲線はその道のりの進み方を決める</para>
		/// </summary>
		public static IObservable<Vector3> Vector3Curve(this IObservable<float> source, Vector3 dir, float speed, float time, AnimationCurve curve)
		{
			return Observable.Create<Vector3>(observer =>
			{
				float elapsed = 0f;
				float prev = 0f;
				bool done = false;
				return source.Subscribe(dt =>
				{
					if (done) return;
					elapsed += dt;
					float t = time <= 0f ? 1f : Mathf.Clamp01(elapsed / time);
					float now = Evaluate(curve, t);
					// The share of the whole way gone in this update, times the whole way (speed per update).
					float updates = (time <= 0f || dt <= 0f) ? 1f : time / dt;
					observer.OnNext(dir * (speed * updates * (now - prev)));
					prev = now;
					if (t >= 1f)
					{
						done = true;
						observer.OnCompleted();
					}
				}, observer.OnCompleted);
			});
		}

		/// <summary>
		/// 曲線がなければ直線 (t のまま)
		/// </summary>
		static float Evaluate(AnimationCurve curve, float t)
		{
			return curve == null ? t : curve.Evaluate(t);
		}
	}
}
