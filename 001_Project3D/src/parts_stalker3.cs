/*
 * Follows the transform named parts_name under a body captured once in Awake, copying position
 * only, and reports that position to an attached Move's trigger. It compares plain strings instead
 * of StringBuilders, and it never rebinds the body.
 */
using System.Security;
using UnityEngine;


[System.Serializable]
public class parts_stalker3 : MonoBehaviour {
	// ////////////////////////////////////////////////////////////////////////
public	string	parts_name;

	// キャラ本体.
	GameObject		stalker_obj;

	Move	ms;

	/* ----------------------------------------------- */
	// 初期化.
	void Awake () {
		// 本体を記録しておく.
		stalker_obj = Glb.Wk.game_system.now_act_ply_obj;
	}
	
	// 更新.
	void	Update(){
		if( stalker_obj != null ){
			Transform[]	ts = stalker_obj.GetComponentsInChildren<Transform>();
			for( int i=0; i<ts.Length; ++i ){
				// Compare returns 0 only when the two names are equal, so the first exact match
				// wins.
				if( string.Compare( ts[i].gameObject.name, parts_name ) == 0 ){
					transform.position = ts[i].gameObject.transform.position;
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
