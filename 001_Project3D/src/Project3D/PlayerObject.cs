/*
 * Moves the player character around the 3D field. Each frame, OnNext picks a routine by MoveMode:
 * ground and carrying share GroundMove, and ladders use LaddersMove. Jump and Auto motion is
 * carried by streams and coroutines. Ground movement turns input and tile gimmicks into Velocity,
 * then sweeps X, Z and Y against FieldManager collision queries and tracks the grid cell stood on.
 * Jumps, getting on and off ladders, and lifting and dropping objects run as curves on
 * FieldManager.UpdateStream with the player in Auto mode, and their completion callback sets the
 * next mode. SetAction keeps a single action-button handler, so every mode change also decides
 * what that button does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UniRx;

namespace Project3D
{
	public class PlayerObject : FieldObject
	{
		/// <summary>
		/// Last valid cell stood on; CellGroundUpdate copies CellPos here only while
		/// FieldManager.SaveFlag is set.
		/// </summary>
		public Vector3Int SavePos;
		public PlayerData PlayerData;
		public float MoveSpeed { get { return FieldManager.PlayerMoveSpeed; } }
		public int jumpLength { get { return FieldManager.PlayerJumpLength; } }
		public float jumpPower { get { return FieldManager.PlayerJumpPower; } }
		public float jumpTime { get { return FieldManager.PlayerJumpTime; } }

		/// <summary>
		/// Reload value for moveCount whenever input is idle; see GetVelocity for how it slows the
		/// first step.
		/// </summary>
		private int moveCountTime = 2;
		public Vector3 prevVelocity = Vector3.zero;
		private int moveCount;
		public bool AutoFlag;
		/// <summary>
		/// -1 means nothing is carried; otherwise the carried object's Key.
		/// </summary>
		public int HoldObjectID { get { if (HoldObject == null) return -1; return HoldObject.Key; } }
		private SpringBoneManagers springbones;
		private Vector3 JumpPos;
		private float JumpTime = 0.5f;
		/// <summary>
		/// Ticks left after landing during which horizontal input is zeroed and the jump button is
		/// ignored.
		/// </summary>
		private int jumpEndCount = 0;
		public MoveMode MoveMode;
		public bool JumpHitFlag;
		public Vector3 jumpNextPos;
		public IDisposable jumpStream;
		public FieldObject HoldObject;
		public Vector3 HoldObjectStartPos;
		public HitObjectData Ground;
		/// <summary>
		/// Ticks of damage immunity left; OnDamageTile sets it to 10 and GroundMove counts it down.
		/// </summary>
		public int DamageCount = 0;
		public bool SlopeFlag;
		/// <summary>
		/// How far below the feet GetNextPos searches for ground when not rising, so walking down
		/// slopes stays attached.
		/// </summary>
		public float SlopeCheckLength = 0.5f;
		/// <summary>
		/// Set while GroundMove runs airborne; the next grounded tick plays the landing sound once
		/// and starts jumpEndCount.
		/// </summary>
		private bool FallFlag = false;
		public HitObjectData HitObject;
		/// <summary>
		/// The current ActionButton subscription, replaced by each SetAction call.
		/// </summary>
		private IDisposable m_Action;
		[SerializeField]
		private float noHitEnemyCount;
		private float noHitEnemyTime = 3f;

		/// <summary>
		/// Puts obj into the carried state at once, with no lift wait or curve. Null input is
		/// ignored. Afterwards the action button drops the object without the grounded check that
		/// OnHoldMove adds.
		/// </summary>
		public void SetHoldObject(FieldObject obj)
		{
			if (obj == null) return;
			MoveMode = MoveMode.Hold;
			SetAnimation(Anim_Hold, true);
			ChangeAnimation("Lift_Idle");
			HoldObject = obj;
			HoldObjectStartPos = HoldObject.Position;
			// Parenting comes before the Position write, so from here on the object moves with the
			// player's transform.
			HoldObject.transform.SetParent(transform);
			HoldObject.Position = new Vector3(0, 1, 0);
			HoldObject.OnNextFlag = false;
			SetAction(_ => StartCoroutine(OffHoldMove()));
		}

		/// <summary>
		/// Rebuilds the animator cache from Model on re-enable. When carrying, it restarts
		/// Lift_Idle at time 0 on every cached animator so the pose matches the mode.
		/// </summary>
		public void OnEnable()
		{
			ArrayCache = new ArrayCacheData(Model);
			if (MoveMode == MoveMode.Hold)
			{
				SetAnimation(Anim_Hold, true);
				for (int i = 0; i < ArrayCache.animators.Length; i++)
					ArrayCache.animators[i].Animator.Play("Lift_Idle", 0, 0);
			}
		}

		public override void OnChangeArea(int id)
		{
			// Area changes requested while a field event runs are ignored.
			if (FieldManager.EventFlag) return;
			base.OnChangeArea(id);
		}

		public override void Init(ObjectInitData data)
		{
			var key = "3D/PlayerData";

			// Prefers the asset bundle copy of the player data when a bundle is loaded, else falls
			// back to Resources.
			if (GSYS.assetBundleResources != null)
			{
				PlayerData = GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(key) + ".asset") as PlayerData;
			}
			else
			{
				PlayerData = Resources.Load<PlayerData>(key);
			}
			// The collision size must be set before base.Init consumes data.
			data.Size = new Vector3(0.26f, 0.3f, 0.26f);
			base.Init(data);
			OnGroundMove();

			// In Ground mode, each tick shows effect 0 above the head when the faced gimmick can
			// be acted on now, effect 1 when it can't, and removes the effect when no gimmick is
			// faced.
			FieldManager.UpdateStream.Where(_ => MoveMode == MoveMode.Ground)
				.Select(_ => HitObject).Subscribe(x =>
				{
					if(x.isHit && x.GimID != 0)
					{
						int id;
						if (FieldManager.ActionCheck(x))
							id = 0;
						else
							id = 1;

						SetEffect(id, new Vector3(0, 1.2f, 0), 0.2f);
					}
					else
					{
						DeleteEffect(0.2f);
					}
				}).AddTo(this);
			// A jump starts only from Ground mode, while grounded, after the landing freeze has
			// run out.
			FieldManager.JumpButton
				.Where(x => MoveMode == MoveMode.Ground && isGround && jumpEndCount <= 0)
				.Subscribe(_ => OnJumpMove())
				.AddTo(this);
		}

		/// <summary>
		/// After a model swap, spring bones are rebuilt for the new Model and the animation for the
		/// current mode is re-applied.
		/// </summary>
		public override void SetModel(int modelID)
		{
			base.SetModel(modelID);
			springbones = new SpringBoneManagers(Model);
			if (MoveMode == MoveMode.Hold) { SetAnimation(Anim_Hold, true); ChangeAnimation("Lift_Idle"); }
			else if (MoveMode == MoveMode.Ladders) { SetAnimation(Anim_Ladders, true); ChangeAnimation("Ladder_Idle"); }
			else if (MoveMode == MoveMode.Jump) { SetAnimation(Anim_Jump, true); ChangeAnimation("Jump_Map"); }
		}

		/// <summary>
		/// Places the player at pos on the new area, snapped to the ground height there, and ends a
		/// jump or carry in progress. A carried object goes back to its start position and returns
		/// to FieldManager.Transform. In Push mode, an action button press is sent instead.
		/// </summary>
		public void OnAreaChange(Vector3 pos, Quaternion rot)
		{
			AreaID = FieldManager.AreaID;
			Position = pos;
			Y = FieldManager.GetGroundData(this).pos.y;
			Rotation = rot;
			FallFlag = false;
			if (MoveMode == MoveMode.Jump)
			{
				if (jumpStream != null) jumpStream.Dispose();
				SetAnimation("Jump_map", false);
				OnGroundMove();
			}
			else if (MoveMode == MoveMode.Hold)
			{
				SetAnimation(Anim_Hold, false);
				ChangeAnimation("Idle");
				HoldObject.transform.SetParent(FieldManager.Transform);
				HoldObject.Position = HoldObjectStartPos;
				HoldObject = null;
				OnGroundMove();
			}
			else if (MoveMode == MoveMode.Push)
			{
				FieldManager.OnActionButton();
			}
		}

		/// <summary>
		/// Clears ice momentum, movement animations and fall state when an event takes over.
		/// </summary>
		public override void OnEvent()
		{
			prevVelocity = Vector3.zero;
			SetAnimation(Anim_Run, false);
			SetAnimation(Anim_Walk, false);
			SetAnimation(Anim_Jump, false);
			FallFlag = false;
		}

		public override void OnNext(float deltaTime)
		{
			// Movement stops both when the object is switched off and while a field event runs.
			if (!OnNextFlag) return;
			if (FieldManager.EventFlag) return;

			switch (MoveMode)
			{
				case MoveMode.Ground:
				case MoveMode.Hold:
					GroundMove();
					break;
				case MoveMode.Ladders:
					LaddersMove();
					break;
				case MoveMode.Jump:
					JumpMove();
					break;
			}

			// Event triggers are checked only when standing or jumping and only while
			// GroundVelocity is zero.
			if (((MoveMode == MoveMode.Ground && isGround) || MoveMode == MoveMode.Jump))
			{
				if (GroundVelocity == Vector3.zero)
				{
					var hit = FieldManager.GetEventData(Box, MeshType.EventTrigger, Key);
					if (hit.isHit) gameSystem.event_chr_hit(hit.Key);
				}
			}
		}

		/// <summary>
		/// Moves along seg by elapsed time over time, clamping the fraction to 1 and ending exactly
		/// at seg.e. With time 0.5, after 0.25 s t is 0.5 and the player is at the midpoint. With
		/// time 0, the first step gives infinity, which is clamped to 1.
		/// </summary>
		IEnumerator AutoMove(Segment3 seg, float time)
		{
			float cnt = 0;
			while (cnt <= time)
			{
				cnt += Time.deltaTime;
				float t = cnt / time;
				if (t > 1) t = 1;
				Position = seg.Fraction(t);
				yield return null;
			}
			Position = seg.e;
		}

		/// <summary>
		/// Starts climbing: Auto mode, facing into the ladder, action button disabled. Then a curve
		/// carries the player to the ladder foot, and its completion switches to Ladders.
		/// </summary>
		void OnLaddersMove(HitObjectData hit)
		{
			MoveMode = MoveMode.Auto;
			Velocity = Vector3.zero;
			Rotation = Quaternion.LookRotation(-hit.LaddersNormal);
			SetAnimation(Anim_Walk, false);
			SetAnimation(Anim_Run, false);
			SetAnimation(Anim_Ladders, true);
			DeleteEffect();
			// The target keeps the ladder's x/z, moves 0.2 up or down toward the hit height, and
			// is pushed out along the ladder normal by body depth plus LaddersL so the body
			// doesn't overlap the ladder.
			var nextPos = new Vector3(hit.x, Y + (hit.y < Y ? -0.2f : 0.2f), hit.z) + hit.LaddersNormal * (Size.z + hit.LaddersL);
			ShadowObjectUpdate(-1);
			FieldManager.UpdateStream
				.Vector3Curve(Position, nextPos, PlayerData.OnLaddersSpeed, DataTable.GetAnimationCurve(2), DataTable.GetAnimationCurve(3))
				.Subscribe(p => UpdatePosition(p), () => MoveMode = MoveMode.Ladders)
				.AddTo(this);
			SetAction(_ => { });
		}

		private void LaddersMove()
		{
			// Input projected on the facing direction becomes vertical speed, so pushing toward
			// the ladder climbs and pushing away descends.
			if (!AutoFlag) VY = Vector3.Dot(FieldManager.InputVelocity * PlayerData.LaddersMoveSpeed, forward);

			SetAnimation(Anim_Up, VY > 0);
			SetAnimation(Anim_Down, VY < 0);

			// Probes forward from two OffsetY above the body; the ladder counts only if the hit
			// normal equals the ladder normal.
			HitObject = FieldManager.GetEventData(new Segment3(Position + OffsetY * 2 + Velocity, forward * 2), MeshType.Object, Key);

			// Losing the ladder while climbing up means the top was reached. The player is curved
			// onto the rounded cell ahead, lowered onto ground there when some is found, and then
			// returns to Ground.
			if (!HitObject.isHit || HitObject.normal != HitObject.LaddersNormal)
			{
				if (VY > 0)
				{
					VY = 0;
					SetAnimation(Anim_Up, false);
					SetAnimation(Anim_Down, false);
					SetAnimation(Anim_Ladders, false);
					MoveMode = MoveMode.Auto;
					var nextPos = (Vector3)Vector3Int.RoundToInt(Position + forward) + OffsetY * 2;
					var nextGrand = FieldManager.GetNextGround(nextPos, Key);
					if (nextGrand.isHit) nextPos = nextGrand.pos;

					FieldManager.UpdateStream
						.Vector3Curve(Position, nextPos, PlayerData.OutLaddersSpeed, DataTable.GetAnimationCurve(3), DataTable.GetAnimationCurve(2))
						.Subscribe(p => UpdatePosition(p), () => OnGroundMove())
						.AddTo(this);
				}
			}

			// Reaching ground while not climbing up ends the climb at the bottom through AutoMove,
			// then Ground mode.
			var ground = FieldManager.GetNextY(new HitCheckData(Key, Center, Velocity, Size, MeshType.Ground));
			if (ground.isHit && VY <= 0)
			{
				Y = ground.pos.y;
				Velocity = Vector3.zero;
				SetAnimation(Anim_Up, false);
				SetAnimation(Anim_Down, false);
				SetAnimation(Anim_Ladders, false);
				MoveMode = MoveMode.Auto;
				Observable.FromCoroutine(_ => AutoMove(new Segment3(Position, Vector3.zero), PlayerData.OutLaddersSpeed))
					.Subscribe(_ => OnGroundMove()).AddTo(this);
			}

			UpdatePosition(Position + Velocity);
		}

		/// <summary>
		/// Walks up to jumpLength cells along the facing clamped to 8 directions and returns the
		/// landing point. It stops at the first wall at foot height, at head height (and one higher
		/// when jumpPower is 2 or more), at a warp, at an object, or at a cliff edge when standing
		/// on a carried-type object. With no horizontal velocity it returns Position.
		/// </summary>
		private Vector3 GetJumpPos()
		{
			if (VXZ == Vector3.zero) return Position;
			var length = jumpLength;
			// Starts the sweep from the real position when it rounds to CellPos, else from the
			// cell itself.
			var CP = (CellPos == Vector3Int.RoundToInt(Position) ? Position : (Vector3)CellPos);

			Vector3 nextPos = Position;
			var forward = GameObjectExtentions.AngleClump8(this.forward);
			for (int i = 1; i <= length; i++)
			{
				var target = CellPos + Vector3Int.RoundToInt(forward * i);
				var seg = Segment3.Get(CP, target);
				var hit = FieldManager.GetHitWall(seg, Size.GetXZ(), MeshType.Collision, Key);
				if (hit.isHit) break;

				var seg2 = seg;
				seg2.s.y += 1;
				var hit2 = FieldManager.GetHitWall(seg2, Size.GetXZ(), MeshType.Collision | MeshType.Object, Key);
				if (hit2.isHit) break;

				if (jumpPower >= 2)
				{
					seg2.s.y += 1;
					hit2 = FieldManager.GetHitWall(seg2, Size.GetXZ(), MeshType.Collision | MeshType.Object, Key);
					if (hit2.isHit) break;
				}
				if (FieldManager.IsHitWarp(target)) break;
				var hitOBJ = FieldManager.GetEventData(seg, MeshType.Object, Key);
				if (hitOBJ.isHit) break;

				if (CellGround.ObjectID == ObjectID.HoldObject)
				{
					var upSeg = new Segment3((Vector3)CellPos + Vector3.down, seg.v);
					var hitCliff = FieldManager.GetHitWall(upSeg, Size.GetXZ(), MeshType.Cliff, Key);
					if (hitCliff.isHit) break;
				}

				var cellPos = target;
				cellPos.y += 1;
				var nextGround = FieldManager.GetNextGround(cellPos, Key);
				if (nextGround.isHit)
				{
					var pos = nextGround.pos;
					// Only ground lower than jumpPower above current Y is a landing; with
					// jumpPower 1 and Y 2, ground at 2.9 counts but 3 does not.
					if (pos.y - Y < jumpPower)
					{
						if (length > 1 && Vector3.Distance(Position.GetXZ(), nextGround.pos.GetXZ()) > length) break;
						nextPos = nextGround.pos;

						// On sloped ground, the height is re-read by a short downward probe from
						// above the target.
						if (nextGround.normal.x != 0 || nextGround.normal.z != 0)
						{
							var nextCeil = FieldManager.GetNextY(new HitCheckData(Key, nextPos + OffsetY, Vector3.down, Size, MeshType.Ground));
							if (nextCeil.isHit)
							{
								var pos2 = nextCeil.pos;
								nextPos.y = pos2.y;
							}
						}

						// The first landing higher than the current Y ends the search, so a jump
						// never passes over a raised cell.
						if (nextGround.pos.y > Y) break;

						hit = FieldManager.GetHitWall(seg, MeshType.JumpWall, Key);
						if (hit.isHit) break;
					}
				}
			}
			return nextPos;
		}

		/// <summary>
		/// Like GetJumpPos but looks for moving ground, keeping the farthest one within jumpPower.
		/// Returns HitObjectData.Null when none is found, or the moving ground under the player
		/// when there is no horizontal velocity.
		/// </summary>
		private HitObjectData GetJumpMoveGround()
		{
			if (VXZ == Vector3.zero) return FieldManager.GetMoveGround(Position, Size, Key);
			var length = jumpLength;
			var hitData = HitObjectData.Null;

			var forward = GameObjectExtentions.AngleClump8(this.forward);
			for (int i = 1; i <= length; i++)
			{
				Vector3Int pos = CellPos + Vector3Int.RoundToInt(forward * i);
				var nextGridSeg = Segment3.Get(CellPos, pos);
				var wallData = FieldManager.GetHitWall(nextGridSeg, MeshType.Collision, Key);
				if (wallData.isHit) break;

				var head = nextGridSeg;
				head.s.y += 1;
				var headWall = FieldManager.GetHitWall(head, MeshType.Collision, Key);
				if (headWall.isHit) break;


				if (FieldManager.IsHitWarp(pos)) break;
				var hitOBJ = FieldManager.GetEventData(nextGridSeg, MeshType.Object, Key);
				if (hitOBJ.isHit) break;


				var nextGrid = FieldManager.GetMoveGround(pos, Size, Key);
				if (nextGrid.isHit)
				{
					if (nextGrid.pos.y - Y < jumpPower)
					{
						hitData = nextGrid;
					}
				}
			}
			return hitData;
		}

		/// <summary>
		/// A jump is refused under a ceiling within jumpPower or while standing on an arrow tile.
		/// </summary>
		private bool JumpCheck()
		{
			if (JumpCeilCheck()) return false;
			if (MoveTileCheck) return false;
			return true;
		}

		private bool JumpCeilCheck()
		{
			return FieldManager.GetCeil(Position, jumpPower, Key).isHit;
		}

		private void OnJumpMove()
		{
			if (!JumpCheck()) return;

			// The action button is disabled and the faced object cleared for the duration of the
			// jump.
			DeleteEffect();
			SetAction(_ => { });
			HitObject = HitObjectData.Null;
			MoveMode = MoveMode.Jump;
			DamageCount = 0;
			FieldManager.DamageTileFlag = false;
			moveCount = 0;

			if(VXZ == Vector3.zero)
			{
				SetAnimation(Anim_Jump, true);
				PlayAnimation("Jump_Map");
			}
			
			PlaySound(GimmickSE.Jump);
			isGround = false;

			HitObjectData moveObj = GetJumpMoveGround();
			if (moveObj.isHit)
			{
				var startPos = Position;
				// For a moving landing, the end point and arc are recomputed on every call, so the
				// arc follows the object's current X/Z until touchdown.
				var getPos = new Func<Vector3>(() => new Vector3(moveObj.obj.X, moveObj.pos.y, moveObj.obj.Z));
				var getSeg = new Func<Segment3>(() => Segment3.Get(startPos, getPos()));

				var getCurvePos = new Func<Vector3>(() =>
				{
					// The apex sits halfway along the path, jumpPower above the take-off height.
					var pos = getSeg().Fraction(0.5f);
					pos.y = startPos.y + jumpPower;
					return pos;
				});

				jumpStream = FieldManager.UpdateStream.Vector3Curve(getSeg, getCurvePos, jumpTime)
					.Subscribe(x => UpdatePosition(x), () => JumpExit()).AddTo(this);
				return;
			}
			jumpNextPos = GetJumpPos();
			var seg = Segment3.Get(Position, jumpNextPos);
			var seg2 = seg.Fraction(0.5f);
			seg2.y = Y + jumpPower;

			// Same arc for a fixed landing: from Position to jumpNextPos with the middle raised to
			// Y plus jumpPower.
			jumpStream = FieldManager.UpdateStream.Vector3Curve(seg, seg2, jumpTime)
				.Subscribe(x => UpdatePosition(x), () => JumpExit()).AddTo(this);
		}

		/// <summary>
		/// Landing starts the jumpEndCount freeze, restores Ground mode and re-reads the ground.
		/// Landing on an active spike tile hurts at once, even though DamageTileCheck would need
		/// movement for spikes.
		/// </summary>
		private void JumpExit()
		{
			MainCamera.SpeedDownFlag = true;
			PlaySound(GimmickSE.Landed);
			SetAnimation(Anim_Jump, false);
			jumpEndCount = PlayerData.JumpEndTime;
			OnGroundMove();
			Ground = FieldManager.GetGroundData(this);
			if (Ground.Type == TileType.Spike && GlobalShader.SpikeFlag && FieldManager.CheckGimmick(MapGimmickID.Damage))
				OnDamageTile();
		}

		private void JumpMove()
		{
		}

		/// <summary>
		/// Lift sequence: disables the button and enters Auto. It then waits LiftUpWait ticks of
		/// UpdateStream for the lift animation, parents the object and curves it to (0,1,0) over
		/// 0.2. Last, it enters Hold and binds the button to drop the object when grounded.
		/// </summary>
		public IEnumerator OnHoldMove(HitObjectData hit)
		{
			DeleteEffect();
			SetAction(_ => { });
			MoveMode = MoveMode.Auto;
			HoldObject = hit.obj;
			var ride = HoldObject;
			var box = ride.Box;

			SetAnimation(Anim_Hold, true);
			PlayAnimation("Lift_Start");

			yield return FieldManager.UpdateStream.Take(PlayerData.LiftUpWait).ToYieldInstruction();

			PlaySound(GimmickSE.HoldOn);
			HoldObjectStartPos = HoldObject.Position;
			HoldObject.transform.SetParent(transform);
			// The carried object's own OnNext is switched off so its physics doesn't fight the
			// parenting.
			HoldObject.OnNextFlag = false;
			var stream = FieldManager.UpdateStream
				.Vector3Curve(HoldObject.Position, new Vector3(0, 1f, 0), 0.2f, DataTable.GetAnimationCurve(3), DataTable.GetAnimationCurve(2));
			stream.Subscribe(p => HoldObject.Position = p).AddTo(this);
			yield return stream.ToYieldInstruction();

			MoveMode = MoveMode.Hold;
			SetAction(_ => { if (isGround) StartCoroutine(OffHoldMove()); });
		}

		/// <summary>
		/// Drops the carried object one cell ahead, with the facing clamped to 4 directions and the
		/// cell rounded. If a wall, ground, slope or bridge is in the way, an object or enemy fills
		/// the target box, something blocks head height, or the ground ahead is sloped, the
		/// coroutine ends with the player still in Hold.
		/// </summary>
		public IEnumerator OffHoldMove()
		{
			if (HoldObject == null)
			{
				OnGroundMove();
				yield break;
			}
			var forward = GameObjectExtentions.AngleClump4(AngleY);
			var pos = Position + forward * 1;
			pos = (Vector3)Vector3Int.RoundToInt(pos);

			// The check box is grown by the object's height so the whole dropped object must fit.
			var box = new Box(pos, Size + HoldObject.OffsetY * 2);
			var wallHit = FieldManager.GetHitWall(Segment3.Get(Center, pos), MeshType.Collision | MeshType.Ground | MeshType.Slope | MeshType.Bridge, Key);
			if (wallHit.isHit) yield break;
			wallHit = FieldManager.GetEventData(box, MeshType.Object | MeshType.Enemy, Key);
			if (wallHit.isHit) yield break;
			wallHit = FieldManager.GetHitWall(Segment3.Get(Center + Vector3.up, pos + Vector3.up), MeshType.Collision | MeshType.Object | MeshType.Enemy, Key);
			if (wallHit.isHit) yield break;

			var slope = (Vector3)Vector3Int.RoundToInt(Center + OffsetY + forward * 1);
			slope.y = Center.y + OffsetY.y;
			wallHit = FieldManager.GetHitGround(slope, MeshType.Ground, Key);
			if (wallHit.isHit)
				if (wallHit.normal.x != 0 || wallHit.normal.z != 0) yield break;

			PlaySound(GimmickSE.HoldOff);
			SetAction(_ => { });
			MoveMode = MoveMode.Auto;
			Velocity = Vector3.zero;
			SetAnimation(Anim_Hold, false);
			HoldObject.transform.SetParent(FieldManager.Transform);
			var nextPos = HoldObject.Position + forward * 1;
			nextPos = (Vector3)Vector3Int.RoundToInt(nextPos);
			var stream = FieldManager.UpdateStream.Vector3Curve(HoldObject.Position, nextPos, 0.2f, DataTable.GetAnimationCurve(2));
			stream.Subscribe(p => HoldObject.Position = p).AddTo(this);
			yield return stream.ToYieldInstruction();

			// Once released, the object runs its own OnNext. isGround is cleared so the wait below
			// lasts until its physics reports landing.
			HoldObject.OnNextFlag = true;
			HoldObject.isGround = false;
			while (true)
			{
				if (HoldObject.isGround) break;
				yield return null;
			}
			PlaySound(GimmickSE.Landed);
			HoldObject = null;
			OnGroundMove();
		}

		/// <summary>
		/// True when standing on an ice tile with the ice gimmick active.
		/// </summary>
		private bool IceCheck { get { return (Ground.Type == TileType.Ice && FieldManager.CheckGimmick(MapGimmickID.Ice)); } }
		/// <summary>
		/// True when standing on an arrow tile with the arrow gimmick active.
		/// </summary>
		public bool MoveTileCheck { get { return TileUtility.IsMove(Ground.Type) && FieldManager.CheckGimmick(MapGimmickID.Arrow); } }
		private bool PushTileCheck { get { return TileUtility.IsPush(Ground.Type); } }
		/// <summary>
		/// Damage tiles hurt only while moving. Spikes hurt when OnSpikeFlag is set, or when moving
		/// while SpikeFlag is set. Nothing hurts while DamageCount is above zero or without the
		/// damage gimmick.
		/// </summary>
		private bool DamageTileCheck
		{
			get
			{
				if (!FieldManager.CheckGimmick(MapGimmickID.Damage)) return false;
				if (DamageCount > 0) return false;
				if (Ground.Type == TileType.Damage) return VXZ != Vector3.zero;
				if (Ground.Type == TileType.Spike) return GlobalShader.OnSpikeFlag || (VXZ != Vector3.zero && GlobalShader.SpikeFlag);
				return false;
			}
		}
		private bool AutoMoveCheck
		{
			get
			{
				if (!FieldManager.CheckGimmick(MapGimmickID.AutoMove)) return false;
				return Ground.Type == TileType.AutoMove;
			}
		}
		/// <summary>
		/// Talking is allowed only in Ground mode and outside knockback.
		/// </summary>
		public bool TalkCheck { get { return MoveMode == MoveMode.Ground && !MoveFlag; } }

		/// <summary>
		/// Horizontal velocity for this tick. The first matching branch wins: arrow tile, ice,
		/// auto-move tile, then normal walking with an optional push-tile drift.
		/// </summary>
		private Vector3 GetVelocity
		{
			get
			{
				var velocity = FieldManager.InputVelocity;
				// Idle input reloads moveCount, and the normal branch then takes one away. Trace:
				// idle ticks leave it at 1, so the first moving tick runs at half MoveSpeed and
				// drops it to 0; from the next tick speed is full.
				if (velocity == Vector3.zero) moveCount = moveCountTime;

				if (MoveTileCheck)
				{
					// Saved so that leaving an arrow tile onto ice keeps the tile's velocity as
					// momentum.
					prevVelocity = Velocity;
					velocity =
						TileUtility.GetVelocity(Ground.Type, Position - ((Vector3)Vector3Int.FloorToInt(Ground.pos) + Vector3.one * 0.5f)) * PlayerData.MoveTileSpeed;
				}
				else if (IceCheck)
				{
					var acce = FieldManager.CheckGimmick(MapGimmickID.IceFriction) ? PlayerData.IceAcce2 : PlayerData.IceAcce;
					var friction = FieldManager.CheckGimmick(MapGimmickID.IceFriction) ? PlayerData.IceFriction2 : PlayerData.IceFriction;

					// Ice momentum: input adds acce per tick, and idle input scales it by
					// friction. With friction 0.9 a speed of 0.1 falls to 0.09, then 0.081. It
					// never exceeds MaxMoveSpeed.
					prevVelocity += FieldManager.InputVelocity * acce;

					if (FieldManager.InputVelocity == Vector3.zero) prevVelocity *= friction;

					prevVelocity = Vector3.ClampMagnitude(prevVelocity, PlayerData.MaxMoveSpeed);
					velocity = prevVelocity;
				}
				else if (AutoMoveCheck)
				{
					// Auto-move tiles push along the facing, clamped to 4 directions.
					velocity = GameObjectExtentions.AngleClump4(AngleY) * PlayerData.MoveTileSpeed;
				}
				else
				{
					// Normal ground clears ice momentum so it doesn't carry into later ice.
					prevVelocity = Vector3.zero;
					var speed = MoveSpeed;
					if (moveCount > 0)
					{
						moveCount--;
						speed /= 2;
					}
					velocity *= speed;

					if (PushTileCheck)
						velocity += TileUtility.GetVelocity(Ground.Type, Position - ((Vector3)Vector3Int.FloorToInt(Ground.pos) + Vector3.one * 0.5f)) * PlayerData.PushTileSpeed;
				}

				return velocity;
			}
		}

		/// <summary>
		/// Pendulum knockback needs the pendulum gimmick active and no knockback already running.
		/// </summary>
		private bool PendulumCheck(HitObjectData data)
		{
			if (data.ObjectID != ObjectID.Pendulum) return false;
			if (!FieldManager.CheckGimmick(MapGimmickID.Pendulum)) return false;
			if (MoveFlag) return false;
			return true;
		}

		private bool AddForceCheck(HitObjectData data)
		{
			if (data.ObjectID != ObjectID.AddForce) return false;
			if (!FieldManager.CheckGimmick(MapGimmickID.Wind)) return false;
			return true;
		}

		/// <summary>
		/// When the next position has no ground within two units below, while grounded on a tile
		/// map, each moving axis is extended so the target lands exactly on the rounded cell
		/// coordinate. Example: x 3.3 moving +0.2 reaches 3.5, which rounds to 4, so v.x becomes
		/// 0.7. An axis at rest is snapped too if its rounded cell differs from CellPos.
		/// </summary>
		private Vector3 GetEdgeVelocity(Vector3 v)
		{
			var seg = new Segment3(Center + v + Vector3.up, Vector3.down * 2);
			var isHit = FieldManager.GetHitGround(seg, MeshType.Ground, Key).isHit;
			if (!isHit && isGround && (CellGround.ObjectID == ObjectID.TileMap))
			{
				var vc = Vector3Int.FloorToInt(Position + v + Vector3.one * 0.5f);
				var d = (Vector3)vc - (Position + v);
				if (v.x * d.x > 0 || (v.x == 0 && CellPos.x != vc.x)) v.x += d.x;
				if (v.z * d.z > 0 || (v.z == 0 && CellPos.z != vc.z)) v.z += d.z;
			}

			return v;
		}

		/// <summary>
		/// Sweeps X, then Z, then Y from the current position. On a hit the axis stops 0.01 off the
		/// surface, moved back by the body size. A hit whose normal also leans on the other axis
		/// adds a 0.01 sideways nudge and turns off the sliding in MoveCorrection.
		/// </summary>
		private Vector3 GetNextPos(Vector3 v)
		{
			v = GetEdgeVelocity(v);
			var flag = true;
			var pos = Position;
			v = v + GroundVelocity;
			// X is kept aside and written after the Z sweep, so the Z sweep starts from the old x
			// when X was free.
			float x = 0;

			var hitX = FieldManager.GetNextX(GetHitCheckData(pos + OffsetY, v));
			if (hitX.isHit)
			{
				pos.x = hitX.pos.x + hitX.normal.x * 0.01f;
				pos.x += v.x < 0 ? Size.x : -Size.x;
				x = pos.x;
				if (hitX.normal.z != 0)
				{
					var hitZ = FieldManager.GetNextZ(GetHitCheckData(pos + OffsetY, hitX.normal * 0.01f));
					if (!hitZ.isHit)
						pos.z += hitX.normal.z * 0.01f;
					flag = false;
				}
			}
			else x = pos.x + v.x;

			var hitZ2 = FieldManager.GetNextZ(GetHitCheckData(pos + OffsetY, v));
			if (hitZ2.isHit)
			{
				pos.z = hitZ2.pos.z + hitZ2.normal.z * 0.01f;
				pos.z += v.z < 0 ? Size.z : -Size.z;

				if (hitZ2.normal.x != 0)
				{
					var hitX2 = FieldManager.GetNextX(GetHitCheckData(pos + OffsetY, hitZ2.normal * 0.01f));
					if (!hitX2.isHit)
						x += hitZ2.normal.x * 0.01f;
					flag = false;
				}
			}
			else pos.z += v.z;

			pos.x = x;

			var groundH = FieldManager.GetNextY(GetHitCheckData(pos + OffsetY, new Vector3(0, v.y, 0), MeshType.Ground));
			isGround = groundH.isHit;
			if (groundH.isHit)
			{
				pos.y = groundH.pos.y;
				// Rising into a hit places the head under it: the surface height less twice
				// Size.y.
				pos.y += v.y <= 0 ? 0 : -Size.y * 2;
				VY = 0;
			}
			else
			{
				pos.y += v.y;
				// When not rising, a short probe below snaps to ground on slopes. It also snaps if
				// the previous tick was on a slope, which keeps the player stuck when walking down
				// one.
				if (VY <= 0)
				{
					groundH = FieldManager.GetNextY(GetHitCheckData(pos + OffsetY, Vector3.down * SlopeCheckLength, MeshType.Ground));
					isGround = groundH.isHit;
					if (groundH.isHit)
					{
						if (groundH.normal.x != 0 || groundH.normal.z != 0 || SlopeFlag)
						{
							pos.y = groundH.pos.y;
							VY = 0;
						}
					}
					SlopeFlag = groundH.normal.x != 0 || groundH.normal.z != 0;
				}
			}
			// Final floor clamp: never below the ground height FieldManager reports for this
			// object.
			var y = FieldManager.GetGroundData(this).pos.y;
			if (y > pos.y)
			{
				pos.y = y;
				VY = 0;
			}

			// Standing on a carried-type object uses cliff clamping instead of corner sliding.
			if(CellGround.ObjectID == ObjectID.HoldObject)
				return OnHoldObjectMoveCorrection(v, pos);
			if (flag) return MoveCorrection(v, pos);
			return pos;
		}

		/// <summary>
		/// Corner sliding. When the X move was fully blocked, it checks whether 1.6 body depths to
		/// either side along z is free and the X move from there is also free. If so, it slides z
		/// by |vec.x| times half MoveSpeed toward that side; the Z block is treated the same on x.
		/// Example: Size.z 0.26 probes 0.416 away.
		/// </summary>
		private Vector3 MoveCorrection(Vector3 vec, Vector3 nextPos)
		{
			var speed = MoveSpeed / 2;
			var offset = Vector3.zero;
			const MeshType w = MeshType.Collision | MeshType.Object | MeshType.Ground;
			var margin = 1.6f;

			if (X == nextPos.x && vec.x != 0)
			{
				var surVec = new Vector3(vec.x, 0, 0);
				var h = FieldManager.GetNextZ(new HitCheckData(Key, nextPos, new Vector3(0, 0, Size.z * margin), Size, w));
				if (!h.isHit && vec.z >= 0)
				{
					var h2 = FieldManager.GetNextX(new HitCheckData(Key, nextPos + new Vector3(0, 0, Size.z * margin), surVec, Size, w));
					if (!h2.isHit)
					{
						offset.z = Mathf.Abs(vec.x) * speed;
						return offset + nextPos;
					}
				}

				h = FieldManager.GetNextZ(new HitCheckData(Key, nextPos, new Vector3(0, 0, -Size.z * margin), Size, w));
				if (!h.isHit && vec.z <= 0)
				{
					var h2 = FieldManager.GetNextX(new HitCheckData(Key, nextPos + new Vector3(0, 0, -Size.z * margin), surVec, Size, w));
					if (!h2.isHit)
					{
						offset.z = -Mathf.Abs(vec.x) * speed;
						return offset + nextPos;
					}
				}
			}

			if (Z == nextPos.z && vec.z != 0)
			{
				var surVec = new Vector3(0, 0, vec.z);
				var h = FieldManager.GetNextX(new HitCheckData(Key, nextPos, new Vector3(Size.x * margin, Size.y, 0), Size, w));
				if (!h.isHit && vec.x >= 0)
				{
					var h2 = FieldManager.GetNextZ(new HitCheckData(Key, nextPos + new Vector3(Size.x * margin, Size.y, 0), surVec, Size, w));
					if (!h2.isHit)
					{
						offset.x = Mathf.Abs(vec.z) * speed;
						return offset + nextPos;
					}
				}

				h = FieldManager.GetNextX(new HitCheckData(Key, nextPos, new Vector3(-Size.x * margin, Size.y, 0), Size, w));
				if (!h.isHit && vec.x <= 0)
				{
					var h2 = FieldManager.GetNextZ(new HitCheckData(Key, nextPos + new Vector3(-Size.x * margin, Size.y, 0), surVec, Size, w));
					if (!h2.isHit)
					{
						offset.x = -Mathf.Abs(vec.z) * speed;
					}
				}
			}

			return nextPos + offset;
		}

		/// <summary>
		/// Keeps the player from walking off a carried-type object. Axis-aligned cliff hits one
		/// unit below Center clamp x and z the same way wall hits do in GetNextPos.
		/// </summary>
		private Vector3 OnHoldObjectMoveCorrection(Vector3 v, Vector3 nextPos)
		{
			var X = nextPos.x;
			var nextData = FieldManager.GetNextX(new HitCheckData(Key, Center + Vector3.down, v, Size, MeshType.Cliff));
			if (nextData.isHit)
			{
				if (nextData.normal.z == 0)
				{
					nextPos.x = nextData.pos.x + nextData.normal.x * 0.01f;
					nextPos.x += v.x < 0 ? Size.x : -Size.x;
					X = nextPos.x;
				}
			}

			var dataZ = FieldManager.GetNextZ(new HitCheckData(Key, Center + Vector3.down, v, Size, MeshType.Cliff));
			if (dataZ.isHit)
			{
				if (dataZ.normal.x == 0)
				{
					nextPos.z = dataZ.pos.z + dataZ.normal.z * 0.01f;
					nextPos.z += v.z < 0 ? Size.z : -Size.z;
				}
			}

			nextPos.x = X;
			return nextPos;
		}

		/// <summary>
		/// Back to normal walking: grounded, cell refreshed, and the action button searches the
		/// faced object.
		/// </summary>
		private void OnGroundMove()
		{
			isGround = true;
			CellGroundUpdate();
			MoveMode = MoveMode.Ground;
			SetAction(SearchObject);
		}

		/// <summary>
		/// Slides into the rounded cell over 0.2 with the button disabled, then returns to Ground.
		/// </summary>
		private void OnCellMove()
		{
			MoveMode = MoveMode.Auto;
			var pos = Vector3Int.RoundToInt(Position);
			SetAction(_ => { });
			SetMovePos(Position, pos, 0.2f, DataTable.GetAnimationCurve(1), () => OnGroundMove());
		}

		/// <summary>
		/// Finds the ground below by casting 100 units down and rounds its position to a cell.
		/// CellPos moves there only if no collision mesh is in the unit above that cell. The shadow
		/// uses level -1 on ladders and 0 otherwise.
		/// </summary>
		private void CellGroundUpdate()
		{
			CellGround = FieldManager.GetNextY(GetHitCheckData(Position, Vector3.down * 100, MeshType.Ground));
			if (CellGround.isHit)
			{
				var verNum = Vector3Int.FloorToInt(CellGround.pos + Vector3.one * 0.5f);

				var Seg = new Segment3(verNum + Vector3.up, Vector3.down);
				var hit = FieldManager.GetHitGround(Seg, MeshType.Collision, Key);

				if (!hit.isHit)
				{
					CellPos = verNum;
					if (ShadowObject != null)
					{
						if (MoveMode == MoveMode.Ladders)
							ShadowObjectUpdate(-1);
						else ShadowObjectUpdate(0);
					}
				}
			}
			if (FieldManager.SaveFlag)
				SavePos = CellPos;
		}

		/// <summary>
		/// Per-tick walking and carrying. The order is: landing bookkeeping, velocity, collision
		/// move, ground refresh, pendulum or wind contact, faced-object search, damage.
		/// </summary>
		private void GroundMove()
		{
			if (FallFlag && isGround)
			{
				FallFlag = false;
				if (!FieldManager.CheckGimmick(MapGimmickID.JumpSE))
					PlaySound(GimmickSE.Landed);

				jumpEndCount = PlayerData.JumpEndTime;
			}

			if (!AutoFlag)
			{
				var preVXZ = VXZ;
				VXZ = GetVelocity;

				// Airborne ticks lose horizontal control and are marked as falling.
				if (!isGround)
				{
					VXZ = Vector3.zero;
					FallFlag = true;
					MainCamera.SpeedDownFlag = false;
				}

				if (jumpEndCount > 0)
				{
					VXZ = Vector3.zero;
					jumpEndCount--;
				}

				// Spring bones are damped to 0.1 on the tick movement stops and restored to 1
				// while moving.
				if (preVXZ != Vector3.zero && VXZ == Vector3.zero)
				{
					springbones.SetRatio(0.1f);
				}
				else if (VXZ != Vector3.zero)
					springbones.SetRatio(1f);
			}

			var isRun = FieldManager.InputVelocity != Vector3.zero;
			SetAnimation(Anim_Walk, isRun);
			SetAnimation(Anim_Run, isRun);

			var prePos = Position;
			var nextPos = Position + Velocity;
			// Arrow tiles turn the player to the carried direction; otherwise the facing follows
			// input.
			if (MoveTileCheck)
				Rotation = Quaternion.LookRotation(Velocity.GetXZ());
			else if (isRun)
				Rotation = Quaternion.LookRotation(FieldManager.InputVelocity.GetXZ());
			if (!MoveFlag)
			{
				if (!FieldManager.DebugNoHitFlag)
				{
					// Gravity builds up in VY every tick, and GetNextPos zeroes it on ground.
					VY += -GravityScale;

					nextPos = GetNextPos(Velocity);

					UpdatePosition(nextPos);
				}
				else
				{
					// With collisions off, the player stays grounded at the reported ground
					// height, never below 2.
					isGround = true;
					if (GroundData.pos.y > 0)
						nextPos.y = GroundData.pos.y;

					if (nextPos.y < 2) nextPos.y = 2;
					UpdatePosition(nextPos);
				}

				// The game_system counters are advanced only on ticks where the position changed.
				if (prePos != Position)
				{
					Glb.Wk.game_system.emy_repop_cnt_ctrl(Glb.Wk.game_system.gameLibWork);
					Glb.Wk.game_system.hosuu_cnt_ctrl(Glb.Wk.game_system.gameLibWork);
				}
			}
			// Y never goes below 0.
			if (Y < 0)
			{
				Y = 0;
				VY = 0;
			}

			Ground = FieldManager.GetGroundData(this);
			CellGroundUpdate();

			var hitData = FieldManager.GetEventData(Box, MeshType.Object, Key);
			// Pendulum hit: damage animation, facing the pendulum, then a knockback curve along
			// the hit normal through GetNextPos. MoveFlag blocks normal movement until 30 ticks
			// after the curve ends.
			if (hitData.isHit && PendulumCheck(hitData))
			{
				SetAnimation(Anim_Damage);
				Rotation = Quaternion.LookRotation(-hitData.normal);
				moveCurve = DataTable.GetAnimationCurve(2);
				MoveFlag = true;
				PlaySound(GimmickSE.HitPendulum);
				FieldManager.UpdateStream.Vector3Curve(hitData.normal, MoveSpeed * 2, 0.5f, moveCurve)
					.Select(v => GetNextPos(v)).Subscribe(p => Position = p,
					() => FieldManager.UpdateStream.Skip(30).Take(1).Subscribe(_ => { MoveFlag = false; }).AddTo(this))
					.AddTo(this);
			}
			else if (hitData.isHit && AddForceCheck(hitData))
			{
				// The wind pushes along its facing at the speed of the push tiles (D_Push is the wind gimmick too).
				UpdatePosition(GetNextPos(hitData.obj.forward * PlayerData.PushTileSpeed));
			}

			if (MoveMode == MoveMode.Hold) SetAnimation(Anim_Hold, true);

			// Keeps HitObject current for SearchObject and the head effect, replacing it only when
			// a different object or face is found.
			if (MoveMode == MoveMode.Ground)
			{
				var obj = FieldManager.GetEventData(SearchSegment, MeshType.Object, Key);
				if (obj.isHit)
				{
					if (HitObject.Key != obj.Key || HitObject.normal != obj.normal)
					{
						HitObject = obj;
					}
				}
				else
				{
					var seg2 = SearchSegment;
					seg2.s.y += 0.1f;
					var obj2 = FieldManager.GetEventData(seg2, MeshType.Object | MeshType.EventTrigger, Key);
					// A slightly raised second ray finds hold objects the waist-height ray misses (they
					// answer only rays that ask for EventTrigger, HoldObject.GetEventData).
					if (obj2.isHit && obj2.GimID == MapGimmickID.HoldObject)
					{
						HitObject = obj2;
					}
					else
					{
						HitObject = obj;
					}
				}
			}
			// During immunity the damage flag stays cleared, so it is set only on the tick damage
			// happens.
			if (DamageCount > 0)
			{
				FieldManager.DamageTileFlag = false;
				DamageCount--;
			}
			else if (DamageTileCheck)
			{
				OnDamageTile();
			}
		}

		/// <summary>
		/// Sets the shared damage flag and starts 10 ticks of immunity.
		/// </summary>
		private void OnDamageTile()
		{
			PlaySound(GimmickSE.Damage);
			FieldManager.DamageTileFlag = true;
			DamageCount = 10;
		}

		/// <summary>
		/// Ray from Center along the facing, PlayerTalkLength long, used to find the faced object.
		/// </summary>
		public Segment3 SearchSegment { get { return new Segment3(Center, forward * PlayerData.PlayerTalkLength); } }

		/// <summary>
		/// Disposes the previous handler first, so only one action subscription is ever live.
		/// </summary>
		void SetAction(Action<Unit> action)
		{
			if (m_Action != null) m_Action.Dispose();
			m_Action = FieldManager.ActionButton.Subscribe(action).AddTo(this);
		}

		/// <summary>
		/// Action handler in Ground mode: the faced object must pass FieldManager.ActionCheck.
		/// Ladders start climbing and carryable objects start the lift, each only with its gimmick
		/// active.
		/// </summary>
		private void SearchObject(Unit a)
		{
			if (!FieldManager.ActionCheck(HitObject)) return;
			if (HitObject.Type == TileType.Ladders)
			{
				if (FieldManager.CheckGimmick(MapGimmickID.Ladders))
					OnLaddersMove(HitObject);
			}
			else if (HitObject.ObjectID == ObjectID.HoldObject)
			{
				if (FieldManager.CheckGimmick(MapGimmickID.HoldObject))
					StartCoroutine(OnHoldMove(HitObject));
			}
		}

		/// <summary>
		/// Enemy contact is ignored during the immunity window, while standing still, and in
		/// Ladders, Auto and Jump modes.
		/// </summary>
		bool NoHitEnemy()
		{
			if (noHitEnemyCount > 0)
			{
				noHitEnemyCount -= Time.deltaTime;
				return true;
			}
			if (VXZ == Vector3.zero) return true;
			if (MoveMode == MoveMode.Ladders) return true;
			if (MoveMode == MoveMode.Auto) return true;
			if (MoveMode == MoveMode.Jump) return true;

			return false;
		}

		/// <summary>
		/// Returns the touched enemy's Key, or -1. mode is 1 when each faces the other within 90°,
		/// 2 when both face away, and 0 otherwise. A hit starts noHitEnemyTime seconds of immunity.
		/// </summary>
		public int GetEnemyID(out int mode)
		{
			if (NoHitEnemy())
			{
				mode = 0;
				return -1;
			}

			mode = 0;
			var hitData = FieldManager.GetEventData(Box, MeshType.Enemy, Key);
			if (hitData.isHit)
			{
				noHitEnemyCount = noHitEnemyTime;
				if (Vector3.Angle(forward, hitData.obj.Position - Position) < 90 && Vector3.Angle(hitData.obj.forward, Position - hitData.obj.Position) < 90)
					mode = 1;
				else if (Vector3.Angle(forward, hitData.obj.Position - Position) > 90 && Vector3.Angle(hitData.obj.forward, Position - hitData.obj.Position) > 90)
					mode = 2;

				return hitData.Key;
			}
			return -1;
		}

		/// <summary>
		/// Scene-view debug drawing: current cell, saved cell in blue, search ray, body, velocity,
		/// gravity probe, the last jump target and jump reach.
		/// </summary>
		private void OnDrawGizmos()
		{
			Gizmos.DrawWireCube((Vector3)CellPos + Vector3.up * 0.5f, Vector3.one);
			Gizmos.color = Color.blue;
			Gizmos.DrawWireCube((Vector3)SavePos + Vector3.up * 0.5f, Vector3.one);

			SearchSegment.Draw();
			Gizmos.DrawWireSphere(Center, Size.x);
			Box.Draw();
			Gizmos.DrawRay(Center, Velocity);
			Gizmos.color = Color.green;
			Gizmos.DrawRay(Center, (Size.y + GravityScale) * Vector3.down);
			Gizmos.DrawSphere(jumpNextPos, 0.25f);

			var forward = GameObjectExtentions.AngleClump8(this.forward);
			Gizmos.DrawRay(Position, forward * jumpLength);
		}

		/// <summary>
		/// Animator parameter hashes computed once and shared by all instances.
		/// </summary>
		private static int Anim_Walk = Animator.StringToHash("Walk");
		private static int Anim_Run = Animator.StringToHash("Run");
		private static int Anim_Jump = Animator.StringToHash("Jump_map");
		private static int Anim_Damage = Animator.StringToHash("Damage");
		private static int Anim_Ladders = Animator.StringToHash("Ladder");
		private static int Anim_Up = Animator.StringToHash("Up");
		private static int Anim_Down = Animator.StringToHash("Down");
		private static int Anim_Push = Animator.StringToHash("Push");
		private static int Anim_Pull = Animator.StringToHash("Pull");
		private static int Anim_Hold = Animator.StringToHash("Lift");
	}
}
