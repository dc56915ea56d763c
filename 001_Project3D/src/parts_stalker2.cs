/*
 * Each frame, copies both the position and the rotation of the transform named parts_name under a
 * body object, then passes the position to an attached Move's trigger. The body is captured once
 * in Awake rather than every frame. data_init rebinds it to the current now_act_ply_obj and
 * rebuilds the name to match.
 */
using System.Security;
using System.Text;
using UnityEngine;


[System.Serializable]
public class parts_stalker2 : MonoBehaviour {
	// ////////////////////////////////////////////////////////////////////////
public	string	parts_name;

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
			
		// If no body was captured, nothing is moved, but trigger still receives the part's current
		// position.
		if( stalker_obj != null ){
			Transform[]	ts = stalker_obj.GetComponentsInChildren<Transform>();
			for( int i=0; i<ts.Length; ++i ){
				StringBuilder	sbA = new StringBuilder();
				sbA.Append( ts[i].gameObject.name );

				if( sb.Equals( sbA )){
					transform.position = ts[i].gameObject.transform.position;
					transform.rotation = ts[i].gameObject.transform.rotation;
					break;
				}
			}
		}

		ms = (Move) gameObject.GetComponent( "Move" );
		if( ms != null ){
			ms.trigger = transform.position;
		}
	}

	// 本体を記録しておく.
	public		void	data_init(){
		// Call this after now_act_ply_obj or parts_name changes; otherwise Update keeps following
		// the object and name captured in Awake.
		stalker_obj = Glb.Wk.game_system.now_act_ply_obj;
		sb.Length = 0;
		sb.Append( parts_name );
	}
}
