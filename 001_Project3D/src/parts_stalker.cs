/*
 * Every frame, moves this part onto the first transform under now_act_ply_obj whose name matches
 * parts_name, copying position only, then writes the result into an attached Move's trigger. The
 * body is looked up again each frame, so the part follows whichever object is current.
 */
using System.Security;
using System.Text;
using UnityEngine;


[System.Serializable]
public class parts_stalker : MonoBehaviour {
	// ////////////////////////////////////////////////////////////////////////
public	string	parts_name;

	Move	ms;

	StringBuilder	sb		= new StringBuilder();

	/* ----------------------------------------------- */
	// 初期化.
	void Start () {
		// sb is filled only here, so changing parts_name after Start does not change which
		// transform is matched.
		sb.Length = 0;
		sb.Append( parts_name );
	}
	
	// 更新.
	void	Update(){
		GameObject	sto = Glb.Wk.game_system.now_act_ply_obj;
			
		if( sto != null ){
			Transform[]	ts = sto.GetComponentsInChildren<Transform>();
			for( int i=0; i<ts.Length; ++i ){
				StringBuilder	sbA = new StringBuilder();
				sbA.Append( ts[i].gameObject.name );

				if( sb.Equals( sbA )){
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
