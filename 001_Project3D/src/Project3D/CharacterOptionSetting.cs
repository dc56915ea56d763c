/*
 * Sets up a character model when it starts. It passes the bust value to the model's Animator,
 * scales the rig by size, scales spring collider radii, and spawns optional prefabs under target
 * transforms. Option spawning can be rerun through SetOption2, and each run is announced on
 * OnSetOption.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityChan;

namespace Project3D
{
	[AddComponentMenu("Custom/CharacterOptionSetting")]
	public class CharacterOptionSetting : MonoBehaviour
	{
		public Subject<Unit> OnSetOption = new Subject<Unit>();

		[SerializeField, Range(0.5f, 1.5f)]
		private float size = 1;

		[SerializeField, Range(0, 4)]
		private int bust = 0;

		[SerializeField]
		private Option[] options = null;

		private void SetBust()
		{
			var animator = GetComponent<Animator>();
			if (animator != null)
			{
			    animator.SetInteger("Bust", bust);
			}
		}

		private void SetSize()
		{
			var transforms = GetComponentsInChildren<Transform>();
			// FirstOrDefault takes the first transform named root or head in hierarchy order; a
			// missing one is skipped.
			var root = transforms.FirstOrDefault(x => x.name == "root");
			var head = transforms.FirstOrDefault(x => x.name == "head");

			if (root != null)
			{
				root.localScale = Vector3.one * size;
			}

			if (head != null)
			{
				// The head scale moves opposite to size by half the difference: size 0.5 gives
				// 1.25 and size 1.5 gives 0.75.
				head.localScale = Vector3.one * (1f + (1f - size) / 2f);
			}
		}

		private void SetSpringCollider()
		{
			var springs = GetComponentsInChildren<SpringCollider>();

			foreach (var spring in springs)
			{
				switch (spring.name)
				{
					case "body_coll":
						// Radii are multiplied in place rather than set, so a radius of 0.5 at
						// size 1 becomes 0.075. Names not listed keep their radius.
						spring.radius *= size * 0.15f;
						break;
					case "chest_coll":
						spring.radius *= size * 0.075f;
						break;
					case "head_coll":
						spring.radius *= size * 0.1f;
						break;
					case "skirt_coll":
						spring.radius *= size * 0.07f;
						break;
					case "R_leg1_coll":
						spring.radius *= size * 0.06f;
						break;
					case "R_leg2_coll":
						spring.radius *= size * 0.05f;
						break;
					case "L_leg1_coll":
						spring.radius *= size * 0.06f;
						break;
					case "L_leg2_coll":
						spring.radius *= size * 0.05f;
						break;
				}
			}
		}

		private void SetOption()
		{
			foreach (var opt in options)
			{
				if (opt.m_target != null && opt.m_prefab != null)
				{
					// Unity names instantiated copies with a (Clone) suffix, so a direct child of
					// that name means the option is already spawned and is not added twice.
					if (opt.m_target.Find(opt.m_prefab.transform.name + "(Clone)") == null)
					{
						GameObject obj_character = Instantiate(opt.m_prefab, opt.m_target);
						if (GSYS.assetBundleResources != null)
						{
							GSYS.setMaterialsAssetBundleResources(obj_character);
						}

						foreach (Transform trans in obj_character.GetComponentsInChildren<Transform>())
						{
							// The spawned option takes this character's layer.
							trans.gameObject.layer = this.gameObject.layer;
						}
					}
				}
			}
			// This fires even when nothing new was spawned.
			OnSetOption.OnNext(Unit.Default);
		}

		[ContextMenu("Test")]
		private void Init()
		{
			SetBust();
			SetSize();
			SetSpringCollider();
			SetOption();
		}

		private void Start()
		{
			Init();
		}

		public void SetOption2()
		{
			SetOption();
		}
	}
}
