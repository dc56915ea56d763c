/*
 * Drives global shader values each frame: a spike height that cycles through four timed phases, a
 * scroll amount whose sign also sets a static direction, and touch knockback values. Init must run
 * first because it caches the property IDs that every setter uses. After that, OnNext is called
 * with the frame's delta time, and the static flags tell other code when the spikes are up.
 */
using System;
using UnityEngine;

namespace Project3D
{
    /// <summary>
    /// 全体に即効性のあるシェーダ変数を管理するクラス
    /// <para>シェーダで処理したいだけなのにc#から呼ぶのも冗長になるから呼べるようにしといて</para>
    /// </summary>
    [Serializable]
    public class GlobalShader
    {
        public int SpikeYID;
        public float SpikeY;
        /// <summary>
        /// SpikeFlag is true while the spikes hold fully raised in phase 2, and OnSpikeFlag is true
        /// only for the first 0.1 seconds of that hold.
        /// </summary>
        public static bool SpikeFlag;
        public static bool OnSpikeFlag;

        /// <summary>
        /// 変数操作用 所要時間?
        /// </summary>
        public float SpikeCount;
        /// <summary>
        /// The phase is 0 while waiting lowered, 1 while rising, 2 while holding raised and 3 while
        /// lowering, and after 3 it returns to 0.
        /// </summary>
        public int SpikePhase;
        /// <summary>
        /// 変数操作用 変位時間
        /// </summary>
        public float SpikeTime;
        /// <summary>
        /// 変数操作用 変位に掛かる時間
        /// </summary>
        public float SpikeMoveTime;
        public float spikeSize;

        public int MoveXID;
        public float MoveX;
        /// <summary>
        /// MoveDir is 0 when MoveX is zero, 1 when MoveX is negative and -1 when it is positive, so
        /// the -20 set in Init gives 1.
        /// </summary>
        public static int MoveDir;
        /// <summary>
        /// タッチ判定X
        /// </summary>
        public int TouchXID;
        /// <summary>
        /// タッチ判定Y
        /// </summary>
        public int TouchYID;
        /// <summary>
        /// タッチノックバックX
        /// </summary>
        public float TouchX;
        /// <summary>
        /// タッチノックバックY
        /// </summary>
        public float TouchY;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public GlobalShader()
        {

        }
        /// <summary>
        /// 初期化関数
        /// </summary>
        public void Init()
        {
            // Until these IDs are cached, the setters would write to property ID 0.
            SpikeYID = Shader.PropertyToID("_SpikeY");
            MoveXID = Shader.PropertyToID("_MoveX");
            // This call must come after MoveXID is assigned on the line above.
            SetMoveX(-20f);
            SpikeTime = 2f;
            SpikeMoveTime = 0.5f;
            SpikePhase = 0;
            SpikeCount = 0;
            spikeSize = 0.5f;

            TouchXID = Shader.PropertyToID("_TouchX");
            TouchYID = Shader.PropertyToID("_TouchY");
        }
        /// <summary>
        /// スパイクの高さのセット
        /// </summary>
        /// <param name="y"></param>
        public void SetSpike(float y)
        {
            SpikeY = y;
            Shader.SetGlobalFloat(SpikeYID, SpikeY);
        }
        /// <summary>
        /// スパイクシェーダで使うスクロール量をセット
        /// </summary>
        /// <param name="x"></param>
        public void SetMoveX(float x)
        {
            MoveX = x;
            MoveDir = MoveX == 0 ? 0 : MoveX < 0 ? 1 : -1;
            Shader.SetGlobalFloat(MoveXID, MoveX);
        }
        /// <summary>
        /// スパイクの動き
        /// </summary>
        /// <param name="deltaTime"></param>
        public void OnNext(float deltaTime)
        {
            // MoveX is sent again every frame, so a value written straight to the field still
            // reaches the shader and updates MoveDir.
            SetMoveX(MoveX);
            //スパイク変位
            {
                SpikeCount += deltaTime;
                switch (SpikePhase)
                {
                    case 0:
                        if (SpikeCount > SpikeTime)
                        {
                            SpikePhase = 1;
                            // The count restarts at zero and drops any overshoot past SpikeTime.
                            SpikeCount = 0f;
                        }
                        break;
                    case 1:
                        {
                            // Progress is normalized and clamped to 1. For example, a count of
                            // 0.25 with SpikeMoveTime 0.5 gives 0.5, and the curve value there is
                            // scaled by spikeSize 0.5.
                            float y = SpikeCount / SpikeMoveTime;
                            if (y > 1.0f)
                            {
                                y = 1.0f;
                            }
                            y = DataTable.SpikeCurve.Evaluate(y) * spikeSize;
                            SetSpike(y);
                        }
                        // The height is set before this check, so the final rising frame writes
                        // the curve's end value.
                        if (SpikeCount > SpikeMoveTime)
                        {
                            SpikeCount = 0f;
                            SpikePhase = 2;
                            SpikeFlag = true;
                            OnSpikeFlag = true;
                        }
                        break;
                    case 2:
                        if (SpikeCount > 0.1f)
                        {
                            OnSpikeFlag = false;
                        }
                        if (SpikeCount > SpikeTime)
                        {
                            SpikePhase = 3;
                            SpikeCount = 0f;
                            SpikeFlag = false;
                        }
                        break;
                    case 3:
                        {
                            float y = SpikeCount / SpikeMoveTime;
                            if (y > 1.0f)
                            {
                                y = 1.0f;
                            }
                            // Subtracting from spikeSize mirrors the rise.
                            y = spikeSize - DataTable.SpikeCurve.Evaluate(y) * spikeSize;
                            SetSpike(y);
                        }
                        if (SpikeCount > SpikeMoveTime)
                        {
                            SpikePhase = 0;
                            SpikeCount = 0f;
                        }
                        break;
                }
            }
            // Touch values are sent every frame in every phase.
            Shader.SetGlobalFloat(TouchXID, TouchX);
            Shader.SetGlobalFloat(TouchYID, TouchY);
        }
    }
}
