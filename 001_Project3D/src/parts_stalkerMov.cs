/*
 * Keeps this part at the transform named parts_name under a body captured in Awake, plus a fixed
 * offset mov_pos. The resulting position is written into an attached Move's trigger each frame.
 */
using System.Security;
using System.Text;
using UnityEngine;


[System.Serializable]
public class parts_stalkerMov : MonoBehaviour {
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
					// The offset is added in world space and ignores the bone's rotation. For
					// example, a bone at (2,1,0) with mov_pos (0,0.5,0) puts the part at
					// (2,1.5,0).
					transform.position = ts[i].gameObject.transform.position + mov_pos;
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
