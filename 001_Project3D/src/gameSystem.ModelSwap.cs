/*
 * Swaps character models and runs small battle checks. uno_obj_set clears a character's two
 * attached objects and its main model from the shared GSYS tables, resets their cached names and
 * state, then reloads the model. Other methods test berserk status, count down a critical flash,
 * and map enemy skills to models.
 */
using UnityEngine;

// プレイモードデータ
public partial class gameSystem
{
	private short[] emy_skill_chg_model = new short[0];		// content not in the project; sized to the indexes read: pairs looped by Length

	private void uno_obj_set( GameLib app, int chr )						// ｷｬﾗｸﾀｰﾓﾃﾞﾙ差し替え
	{
		// Each character owns a block of slots spaced by KEY_DIR_2 beyond KEY_DIR_7 and KEY_DIR_8.
		if( GSYS.cobj_data_obj[KEY_DIR_7+chr*KEY_DIR_2]!=null ){
			GSYS.gobj3d_tbl[KEY_DIR_7+chr*KEY_DIR_2]=null;
			UnityEngine.Object.Destroy( GSYS.cobj_data_obj[KEY_DIR_7+chr*KEY_DIR_2] );
			GSYS.cobj_data_obj[KEY_DIR_7+chr*KEY_DIR_2]=null;
			GSYS.keep_read_fbx_name[KEY_DIR_7+chr*KEY_DIR_2]=RENTALIN.TEXT.no2090;
		}

		GameObject	m_obj	= GSYS.cobj_data_obj[KEY_DIR_8+chr*KEY_DIR_2];
		if(m_obj ){
			GSYS.gobj3d_tbl[KEY_DIR_8+chr*KEY_DIR_2]=null;
			UnityEngine.Object.Destroy( GSYS.cobj_data_obj[KEY_DIR_8+chr*KEY_DIR_2] );
			GSYS.cobj_data_obj[KEY_DIR_8+chr*KEY_DIR_2]=null;
			GSYS.keep_read_fbx_name[KEY_DIR_8+chr*KEY_DIR_2]=RENTALIN.TEXT.no2091;
		}

		GSYS.gobj3d_tbl[chr]=null;
		GSYS.obj_animator[chr]=null;
		GSYS.obj_renderer[chr]=null;
		GSYS.obj_color[chr]=Color.black;
		UnityEngine.Object.Destroy( GSYS.cobj_data_obj[chr] );
		GSYS.cobj_data_obj[chr]=null;
		GSYS.keep_read_fbx_name[chr]=RENTALIN.TEXT.no2092;
		GSYS.cobj_ply_motion_name[chr]=RENTALIN.TEXT.no2093;

		// Reload runs only after every slot is cleared, using the character's battle order index.
		btl_chr_fbx_road_idx( app, 0, btl_narabi_idx_get( app, chr ), 2 );
	}


	private void cha_btl_trans_obj_reset( GameLib app, int chr )			// ｷｬﾗｸﾀｰﾓﾃﾞﾙ差し替え(1匹)
	{
	}



	private int berserker_chk( GameLib app, int idx )
	{
		int		ret=0;

		// Either the flag bits or a nonzero equipment effect yields 1.
		if(( app.btl_chr_flg2[idx]&2304 )!=0 || soubi_kouka_chk( app, idx, KEY_DIR_8 )!=0 )
		{
			ret=1;
		}
		return( ret );
	}



	private void			ran_critical_flash_req( GameLib app, int wait )
	{
		app.ran_critical_flash_wait=(byte)wait;
	}
	private void			ran_critical_flash_chk( GameLib app )
	{
		if( app.ran_critical_flash_wait!=0 )
		{
			app.ran_critical_flash_wait--;
			// The timer fires once, on the tick that reaches zero.
			if( app.ran_critical_flash_wait==0 )
			{
				app.other_flg|=SYS_KEY_BUTTON_OFF;
				vib_time_set( app, 3 );
			}
		}
	}



	private int rupi_emy_model_chg_skl_chk( GameLib app, int skl_no )
	{
		int		i,max,ret=-1;

		// An odd trailing entry is ignored; -1 means no match.
		max=emy_skill_chg_model.Length/2;
		for( i=0; i<max; i++  )
		{
			if( emy_skill_chg_model[i*2]==skl_no )
			{
				ret=emy_skill_chg_model[i*2+1];
				break;
			}
		}
		return( ret );
	}
}
