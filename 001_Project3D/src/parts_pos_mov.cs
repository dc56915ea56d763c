/*
 * At Start only, moves this part onto the first transform under now_act_ply_obj whose name matches
 * parts_name, then writes the resulting position into the trigger of an attached Move. If there is
 * no object or no match, the part keeps its own position, and that position is still passed on.
 */
using UnityEngine;
using System.Security;
using System.Text;

[System.Serializable]
public class parts_pos_mov : MonoBehaviour {
	// ////////////////////////////////////////////////////////////////////////
public	string	parts_name;

	Move	ms;

	private StringBuilder	sb		= new StringBuilder();

	/* ----------------------------------------------- */
	// 初期化.
	private	void	Start(){
		sb.Length = 0;
		sb.Append( parts_name );

		if( Glb.Wk.game_system.now_act_ply_obj != null ){
			var	ts = Glb.Wk.game_system.now_act_ply_obj.GetComponentsInChildren<Transform>();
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
