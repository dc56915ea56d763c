/*
 * Copies the position and rotation of the transform named parts_name under a body captured in
 * Awake, then shifts the part by mov_pos along its own axes. If the body is mirrored, it flips the
 * part around the body. The final position goes to an attached Move's trigger.
 */
using System.Security;
using System.Text;
using UnityEngine;


[System.Serializable]
public class parts_stalkerMov2 : MonoBehaviour {
	// ////////////////////////////////////////////////////////////////////////
public	string	parts_name;
public	Vector3	mov_pos;

	// キャラ本体.
	GameObject		stalker_obj;

	Move	ms;

	StringBuilder	sb		= new StringBuilder();

	/* ----------------------------------------------- */
	// 初期化.
	void Awake () {
		// 本体を記録しておく.
		stalker_obj = Glb.Wk.game_system.now_act_ply_obj;

		sb.Length = 0;
		sb.Append( parts_name );
	}
	
	// 更新.
	void	Update(){
		if( stalker_obj != null ){
			Transform[]	ts = stalker_obj.GetComponentsInChildren<Transform>();
			for( int i=0; i<ts.Length; ++i ){
				StringBuilder	sbA = new StringBuilder();
				sbA.Append( ts[i].gameObject.name );

				if( sb.Equals( sbA )){
					transform.position = ts[i].gameObject.transform.position;
					transform.rotation = ts[i].gameObject.transform.rotation;
					Vector3	buf_mov_pos = mov_pos;
					// Translate defaults to local space, so the offset follows the copied
					// rotation. For example, with a bone turned 90° about Y, mov_pos (1,0,0) moves
					// the part along world -Z.
					transform.Translate( buf_mov_pos );

					// ts[0] is the body's own transform, because GetComponentsInChildren includes
					// the root. A negative world X scale turns the part 180° about the vertical
					// axis through the body, swinging the offset to the other side.
					if( ts[0].lossyScale.x < 0 ){
						transform.RotateAround( stalker_obj.transform.position, Vector3.up, 180f );
					}
					break;
				}
			}
		}

		ms = (Move) gameObject.GetComponent( "Move" );
		if( ms != null ){
			ms.trigger = transform.position;
		}
	}
}
