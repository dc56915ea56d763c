/*
 * Downloads data files over WWW in coroutines, keeping the screen awake while they run and
 * reporting through shared fields that callers poll. data_download_end_flg becomes 1 on success
 * and 2 on a network, size or join failure, and 3 is set by a failed local write;
 * data_download_progress_add carries a 0 to 100 percentage. The split download records in save
 * slot KEY_DIR_19 how many of its ten parts are on disk, so an interrupted run resumes, and then
 * joins the parts into one file. The same class parses a labelled version text, frees and reloads
 * map images in stages, runs the iCade settings screen, and times planted items from UTC times
 * kept in app.scr_hensu.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System;

public partial class gameSystem
{
	/// <summary>
	/// Written into slot KEY_DIR_19 once the ten parts have been joined, replacing the part counter
	/// there.
	/// </summary>
	int app_date_ver_num;
	/// <summary>
	/// 0 while parts are being fetched, 1 on success, 2 on a failed fetch, size or join, and 3 when
	/// down_file_write or ver_file_write cannot write a file.
	/// </summary>
	int data_download_end_flg;
	/// <summary>
	/// Non-zero makes chk_md5 report a match without hashing, as long as both files exist.
	/// </summary>
	int data_download_hash_chk_flg;
	int data_download_idx;
	int data_download_max;
	/// <summary>
	/// Percentage for display. During the split download it is split*10 + progress*10; for example,
	/// part 4 (split 3) half done gives 30 + 5 = 35.
	/// </summary>
	short data_download_progress_add;
	float data_download_progress_keep;
	/// <summary>
	/// Frames without a progress change; coroutine_data_chk gives up at 300.
	/// </summary>
	int data_download_progress_time_out;
	int[] data_download_tbl = new int[1];		// data_download_idx stays 0; the set numbers are not in the project
	string dl_fname;
	string[] download_file_ext_tbl = new string[1];		// indexed by the value of data_download_tbl[0]; the extensions are not in the project
	string[] eng_icade_opt_btn_str = new string[8];		// labels of stored speeds 4..11; their text is not in the project
	string[] eng_icade_opt_str = new string[3];		// three option rows; their text is not in the project
	string[] icade_opt_btn_str = new string[8];		// labels of stored speeds 4..11; their text is not in the project
	sbyte[] icade_opt_idx_cnt = new sbyte[3];		// three option rows; the data is not in the project
	string[] icade_opt_str = new string[3];		// three option rows; their text is not in the project
	sbyte[] icade_opt_syssave_idx = new sbyte[3];		// three option rows; the data is not in the project
	sbyte[] icade_opt_typ_tbl = new sbyte[3];		// three option rows; the data is not in the project
	public int map_img_set_cnt;
	public int map_img_set_flg;
	string mem_path = Glb.Wk.app_dir;		// the save folder (quick_save_chk looks here for the files data_idx_save writes through sysFile into app_dir)
	/// <summary>
	/// Deadline for the current request, compared against DateTime.Now every frame.
	/// </summary>
	DateTime photon_www_time_out;
	string sdcard_path;
	/// <summary>
	/// 1 selects sdcard_path as the download folder; any other value selects mem_path.
	/// </summary>
	int storage_mode;
	double[] ueki_syuukaku_time = new double[10];		// hours per plant type (seeds KEY_DIR_9..KEY_DIR_18); the data is not in the project: 0, ripe once planted
	// one labelled line of the version text (ver_text_chk)
	public class VER_DATA
	{
		public string label;
		public int value_cnt;
		public int[] value = new int[USER_KEY_BUTTON_MAX];		// ver_text_chk keeps at most USER_KEY_BUTTON_MAX values a line
		public static VER_DATA[] Make(int n) { VER_DATA[] a = new VER_DATA[n]; for (int i = 0; i < n; i++) a[i] = new VER_DATA(); return a; }
	}
	VER_DATA[] ver_data = VER_DATA.Make(32);		// labelled lines of the version text; no bound in the code: 32
	/// <summary>
	/// Last bytesDownloaded value seen; each change pushes the part deadline to 1.5 s from now.
	/// </summary>
	int www_load_size;

	//ダウンロード
	public System.Collections.IEnumerator coroutine_data_download(GameLib app){
		String url = RENTALIN.TEXT.no1580 + "AD01370001" + RENTALIN.TEXT.no1581;
		String fname,local_fname;
		int err_brk=0;
		bool time_out_flg=false;
		String path;
		if (this.storage_mode == 1) {
			path = sdcard_path;
		} else {
			path = mem_path;
		}
		// Re-set on every frame of the transfer, together with NeverSleep, so the device does not
		// sleep mid-download.
		this.never_sleep = 500;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		fname = String.Format(RENTALIN.TEXT.no1582,this.dl_fname,data_download_tbl[data_download_idx]);
		local_fname = String.Format (RENTALIN.TEXT.no1583,"data",data_download_tbl[data_download_idx]);
		www_load_size = 0;
		// The base file gets a fixed 10 s from the request; unlike the parts, progress does not
		// extend this deadline.
		photon_www_time_out=System.DateTime.Now;
		photon_www_time_out=photon_www_time_out.AddSeconds(10);
		WWW www = new WWW(url+fname);
		while (!www.isDone && time_out_flg==false) {
			if(System.DateTime.Compare(photon_www_time_out,System.DateTime.Now)<0){
				time_out_flg=true;
			}
			this.never_sleep = 500;
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			yield return 0;
		}
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		if (www.error == null && time_out_flg==false) {
			down_file_write (path + local_fname, www.bytes);
			// If down_file_write failed (flag 3), this branch is skipped and the else below turns
			// the result into 2.
			if(data_download_end_flg != 3){
				data_download_end_flg = 0;
				// The slot stores 9000 plus the number of parts already written; a value outside
				// 9000 to 9009 starts a fresh run at 9000. Example: 9004
				// means parts 1 to 4 are on disk and part 5 is fetched next.
				int split = bdat_get (app,app.sys_save, KEY_DIR_19, 4);
				
				if (split < 9000 || split >= 9010) {
					split = 9000;
					bdat_set (app,app.sys_save, KEY_DIR_19, split, 4);
					data_idx_save (app,app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
				}
				// Turns the stored value into a 0-based part count.
				split -= 9000;
				while (split < 10 && err_brk==0) {
					
					fname = String.Format (RENTALIN.TEXT.no1584,this.dl_fname,data_download_tbl[data_download_idx],split+1);
					local_fname=fname;
					www_load_size = 0;
					photon_www_time_out=System.DateTime.Now;
					photon_www_time_out=photon_www_time_out.AddSeconds(15);
					// Disposes the previous request before the next one replaces it.
					www.Dispose();
					www = new WWW(url+fname);
					this.never_sleep = 500;
					Screen.sleepTimeout = SleepTimeout.NeverSleep;
					while (!www.isDone && time_out_flg==false) {
						// A request error leaves the wait loop at once; the checks after the loop
						// then send it to the failure branch.
						if(www.error==null){
							data_download_progress_add = (short)(split * 10.0f + www.progress * 10.0f);
							if(System.DateTime.Compare(photon_www_time_out,System.DateTime.Now)<0){
								time_out_flg=true;
							}
							// Before any bytes arrive the part has 15 s. After that, a 1.5 s stall
							// in bytesDownloaded times it out.
							if(www.bytesDownloaded!=www_load_size ){
								www_load_size=www.bytesDownloaded;
								photon_www_time_out=System.DateTime.Now;
								photon_www_time_out = photon_www_time_out.AddSeconds(1.5);
							}
							if(data_download_progress_keep!=www.progress){
								data_download_progress_keep=www.progress;
								data_download_progress_time_out=0;
							}
						}
						else{
							break;
						}
						this.never_sleep = 500;
						Screen.sleepTimeout = SleepTimeout.NeverSleep;
						yield return 0;
					}
					if(time_out_flg==false && www.error==null){
						data_download_progress_add = (short)(split * 10.0f + www.progress * 10.0f);
					}
					if (www.error == null && time_out_flg==false) {
						down_file_write (path + local_fname, www.bytes);
					}
					// The counter is advanced and saved only after the part is on disk, so a crash
					// between fetch and write refetches that part.
					if (www.error == null && time_out_flg==false && data_download_end_flg != 3) {
						split++;
						// After part 10 this stores 9010, which is outside 9000..9009. If the join
						// below fails, the next call therefore restarts from part 1.
						bdat_set (app,app.sys_save, KEY_DIR_19, (split + 9000), 4);
						data_idx_save (app,app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
						if (split >= 10) {
							data_download_progress_add = 100;
							//連結前に結合
							String s1=String.Format(RENTALIN.TEXT.no1585,"data",data_download_tbl[data_download_idx],download_file_ext_tbl[data_download_tbl[data_download_idx]]);
							String s2=String.Format(RENTALIN.TEXT.no1586,this.dl_fname,data_download_tbl[data_download_idx]);
                            GSYS.freeAssetBundleResources();
							// Joins parts 1 to 10 (st 1, cnt 10) into s1. A negative result means
							// the output was removed and the parts were kept.
							if (down_file_write_link(path+s2,1,10,path+s1)<0){
								data_download_end_flg = 2;
								data_download_progress_add = 0;
								data_download_progress_time_out = 0;
								data_download_progress_keep = 0.0f;
								err_brk=1;
							}
							else{
								bdat_set (app,app.sys_save, KEY_DIR_19, app_date_ver_num, 4);
								data_idx_save (app,app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
								data_download_end_flg = 1;
							}
						}
						this.never_sleep = 500;
						Screen.sleepTimeout = SleepTimeout.NeverSleep;
						// One frame passes between parts.
						yield return 0;
					} else {
						err_brk=1;
						data_download_end_flg = 2;
						data_download_progress_add = 0;
						data_download_progress_time_out = 0;
						data_download_progress_keep = 0.0f;
					}
				}
			}
			else{
				data_download_end_flg = 2;
				data_download_progress_add = 0;
				data_download_progress_time_out = 0;
				data_download_progress_keep = 0.0f;
			}
		} else {
			data_download_end_flg = 2;
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0.0f;
		}
		// Ends the keep-awake count with KEY_DIR_16 instead of 500.
		this.never_sleep = KEY_DIR_16;
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		www.Dispose();
		www=null;
	}
	//リソースのファイルサイズをチェック
	public System.Collections.IEnumerator coroutine_data_chk(GameLib app){
		String url = RENTALIN.TEXT.no1601 + "AD01370001" + RENTALIN.TEXT.no1602;
		String fname,local_fname;
		fname = String.Format(RENTALIN.TEXT.no1603,this.dl_fname,data_download_idx);
		local_fname = String.Format (RENTALIN.TEXT.no1604,"data",data_download_idx);
		bool time_out_flg=false;
		WWW www;
		www = new WWW(url+fname);
		while (!www.isDone && time_out_flg==false) {
			if (www.error == null) {
				data_download_progress_add = (short)(www.progress * 100.0f);
				if(data_download_progress_keep!=www.progress){
					data_download_progress_keep=www.progress;
					data_download_progress_time_out=0;
				}
				else{
					data_download_progress_time_out++;
					if(data_download_progress_time_out>=300){
						time_out_flg=true;
					}
				}
			}
			else{
				break;
			}
			yield return 0;
		}
		if (time_out_flg == false) {
			if(www.error==null){
				data_download_progress_add = (short)(www.progress * 100.0f);
			}
			// Yielding the WWW object resumes the coroutine once Unity reports the request
			// finished.
			yield return www;
		}
		if (www.error == null && time_out_flg==false) {
			data_download_progress_add = 100;
			yield return 0;
			String path;
			if (this.storage_mode == 1) {
				path = sdcard_path;
			} else {
				path = mem_path;
			}
			// The exact length check keeps ver_file_write's comparison within the new data, which
			// it indexes only below KEY_DIR_2.
			if(www.bytes.Length==KEY_DIR_2){
				ver_file_write (path + local_fname, www.bytes);
			}
			else{
				data_download_end_flg = 2;
				data_download_progress_add = 0;
				data_download_progress_time_out = 0;
				data_download_progress_keep = 0.0f;
			}
		} else {
			data_download_end_flg = 2;
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0.0f;
		}
		www.Dispose();
		www=null;
	}
	//リソースファイルのダウンロード
	public System.Collections.IEnumerator coroutine_ver_download(GameLib app){
		String url = RENTALIN.TEXT.no1613 + "AD01370001" + RENTALIN.TEXT.no1614;
		String fname;
		bool time_out_flg=false;

		fname = app.download_file_name;
		
		www_load_size = 0;
		photon_www_time_out=System.DateTime.Now;
		photon_www_time_out=photon_www_time_out.AddSeconds(15);
		WWW www = new WWW(url+fname);
		while (!www.isDone && time_out_flg==false) {
			if(System.DateTime.Compare(photon_www_time_out,System.DateTime.Now)<0){
				time_out_flg=true;
			}
			yield return 0;
		}
		if (www.error == null && time_out_flg==false) {
			app.download_text = www.text;
			data_download_end_flg = 1;
		} else {
			data_download_end_flg = 2;
			data_download_progress_add = 0;
			data_download_progress_time_out = 0;
			data_download_progress_keep = 0.0f;
		}
		www.Dispose();
		www=null;
	}
	/// <summary>
	/// Concatenates the files numbered st to st+cnt-1, named from path and the number, into
	/// out_name through a 1 MiB buffer. It returns 0 on success and -1 on any exception. On failure
	/// the partial output is deleted and the parts are kept; on success each part is deleted.
	/// </summary>
	private int down_file_write_link(String path,int st,int cnt,String out_name){
		FileStream fo_w1 = null;
		FileStream fo = null;
		String fpath;
		byte[] fby = new byte[1024*1024];
		int st_no,rlen;
		int err_brk=0;
        try
        {
            fo_w1 = new FileStream (out_name, FileMode.Create, FileAccess.Write);
            for (st_no=st; st_no<st+cnt; st_no++){
                fpath = String.Format (RENTALIN.TEXT.no1615,path,st_no);
                fo = File.OpenRead (fpath);
                while ((rlen = fo.Read (fby, 0, fby.Length)) != 0) {
                    fo_w1.Write (fby, 0, rlen);
                }
                fo.Close();
                fo.Dispose();
                fo=null;
            }
        } catch (Exception){
			err_brk=-1;
        } finally {
            if (fo_w1 != null) {
                fo_w1.Close ();
                fo_w1.Dispose ();
            }
            // Still open only when an exception struck while that part was being read.
            if (fo != null) {
                fo.Close ();
                fo.Dispose ();
            }
			if(err_brk!=0){
				if (File.Exists (out_name)) {
					try{
						File.Delete (out_name);
					} catch (Exception){
					}
				}
			}
			else{
				// Part names for deletion are built from no1616, while the reads above use no1615.
				for (st_no=st; st_no<st+cnt; st_no++){
					fpath = String.Format (RENTALIN.TEXT.no1616,path,st_no);
					if (File.Exists (fpath)) {
						try{
							File.Delete (fpath);
						} catch (Exception){
						}
					}
				}
			}
        }
		return err_brk;
	}
	
	//ファイルセーブ
	private void down_file_write(String path,byte[] data){
		try{
			File.WriteAllBytes (path, data);
		} catch (Exception){
			data_download_end_flg = 3;
		}
	}

	//ファイルセーブ
	private void ver_file_write(String path,byte[] data){
		byte[] src_data = null;
		try {
			src_data=File.ReadAllBytes (path);
			int i;
            for (i = 0; i < src_data.Length; i++)
            {
				// An existing file longer than KEY_DIR_2 always trips this test at index
				// KEY_DIR_2, which keeps data[i] in range for the KEY_DIR_2-byte input.
				if(i>=KEY_DIR_2 || src_data[i]!=data[i]){
					// Marker meaning a difference was found; the loop cannot otherwise end at
					// 9999.
					i=9999;
					break;
				}
			}
			// Set before the write; if the write throws, the catch sees a non-null src_data and
			// replaces this with 3.
			data_download_end_flg = 1;
			if(i==9999 || src_data.Length!=data.Length){
				File.WriteAllBytes (path, data);
			}
		} catch (Exception) {
			if(src_data==null){
                try
                {
                    File.WriteAllBytes(path, data);
					data_download_end_flg = 1;
                } catch (Exception)
                {
					data_download_end_flg = 3;
                }
				
			}
			else{
				data_download_end_flg = 3;
			}
		}
	}
	/// <summary>
	/// Returns true only when both files exist and either hash checking is switched off or the MD5
	/// of fname equals the first 16 bytes of fname_hs. A hash file shorter than 16 bytes throws
	/// inside the loop and yields false.
	/// </summary>
	private bool chk_md5(String fname,String fname_hs){
		//fnameのmd5とfname_hsがあっているかチェック
		bool ret = false;
		if (File.Exists (fname) == true && File.Exists (fname_hs) == true) {
			if(data_download_hash_chk_flg==0){
				try {
                    int i;
					//今回落としたファイル(fname)のmd5チェック
					byte[] file_data = File.ReadAllBytes (fname);
					
					//ハッシュファイル
					byte[] chk_data = File.ReadAllBytes (fname_hs);
					
					//dataのハッシュ値
					System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
					byte[] md5_data =  md5.ComputeHash(file_data);
					
					//MD5の比較
					ret=true;
					for (i = 0; i < md5_data.Length; i++) {
						if (chk_data [i] != (byte)md5_data [i]) {
							ret = false;
							break;
						}
					}
				} catch (Exception) {
					ret = false;
				}
			}
			else{
				ret = true;
			}
		}
		return ret;
	}

	//全体のダウンロード数の表示
	private int get_all_data_download_max(){
		return data_download_max;
	}
	/// <summary>
	/// mode is ignored.
	/// </summary>
	private int get_all_data_download_idx(int mode){
		return data_download_idx;
	}
	//--バージョンチェック--
	private void ver_text_chk(String text){
		String aaa;
		String label;
		int[] v=new int[USER_KEY_BUTTON_MAX];
		int i,idx,work_idx=0;
		StringBuilder stb = new StringBuilder ();
		if (text.IndexOf (RENTALIN.TEXT.no1617) >= 0 && text.IndexOf (RENTALIN.TEXT.no1618) >= 0) {
			using (StringReader strR = new StringReader (text)) {
				try {
					while (strR.Peek () >= 0) {
						aaa = strR.ReadLine ();
						char cc;
						if(aaa!=RENTALIN.TEXT.no1619 && aaa!=RENTALIN.TEXT.no1620){
							label=RENTALIN.TEXT.no1621;
							idx=0;
							stb.Length = 0;
							for (i = 0; i < aaa.Length; i++) {
								cc=aaa[i];
								//全角を半角に戻す
								if(cc>=0xff10 && cc<=0xff19){
									cc=(char)(cc-0xff10+KEY_DIR_SHARP);
								}
								else if(cc>=0xff21 && cc<=0xff3a){
									cc=(char)(cc-0xff21+'A');
								}
								else if(cc>=0xff41 && cc<=0xff5a){
									cc=(char)(cc-0xff41+'a');
								}
								else if(cc==0xff0c){
									cc=',';
								}
								else if(cc==0xff1d){
									cc='=';
								}
								if((cc>='0' && cc<='9') || (cc>='A' && cc<='Z') || (cc>='a' && cc<='z') || cc==',' || cc=='=' ){
									// While the label still equals no1622, characters collect into
									// the label until '='; after that they collect into
									// comma-separated values.
									if(label==RENTALIN.TEXT.no1622){
										if(cc!='=' && cc!=' '){
											stb.Append(cc);
										}
										else if(cc=='='){
											label=stb.ToString();
											stb.Length=0;
										}
									}
									else{
										if(cc==' ' || cc==',' || cc=='\t' || cc=='\r' || cc=='\n' || cc==0){
											if(cc==',' || cc==0 || cc=='\n'){
												// At most USER_KEY_BUTTON_MAX values are kept; text
												// that int.Parse rejects becomes 0. With labels
												// being read, "ab=1,x,3" gives label ab with values
												// 1, 0, 3.
												if(idx<v.Length){
													try{
														v[idx]=int.Parse(stb.ToString());
													}
													catch (Exception){
														v[idx]=0;
													}
													idx++;
													stb.Length=0;
												}
											}
										}
										else{
											stb.Append(cc);
										}
									}
								}
							}
							// Lines whose label is still no1623 are not stored and do not advance
							// work_idx.
							if(label!=RENTALIN.TEXT.no1623){
								//最後の1個を変換
								if(stb.Length>0 && idx<v.Length){
									try{
										v[idx]=int.Parse(stb.ToString());
									}
									catch (Exception){
										v[idx]=0;
									}
									idx++;
								}
								ver_data[work_idx].label=label;
								ver_data[work_idx].value_cnt=idx;
								// Only the first idx entries are copied, so values v kept from
								// earlier lines do not leak into this entry.
								for(i=0;i<idx;i++){
									ver_data[work_idx].value[i]=v[i];
								}
								work_idx++;
							}
						}
					}
				} finally {
					strR.Close ();
				}
			}
		}

	}
    //月額なので使わない
    private void get_kakin_event_flg(GameLib app) {}
    private void set_kakin_event_flg(GameLib app) {}
    //マップ画像メモリ解放
    public void map_img_free(GameLib app){
			if(app.gatya_img_load_flg!=1){
				app.gatya_img_load_flg=0;
				if(shared_data.all_img[KEY_DIR_SHARP]!=-1){
					app.gatya_img_load_flg=1;
				}
			}
			image_delete(app, KEY_DIR_25);
			image_delete(app, 60);
			image_delete(app, 59);
			image_delete(app, KEY_DIR_17);
			image_delete(app, KEY_DIR_SHARP);
			image_delete(app, 58);
			image_delete(app, KEY_DIR_ANA_ALL3);
			image_delete(app, KEY_DIR_30);
			image_delete(app, KEY_DIR_ANA_ALL4);
		if(app.gamPha==KEY_DIR_SC_DN){
			app_image_delate(app);
		}
		image_delete(app, KEY_DIR_21);
		image_delete(app, KEY_DIR_22);
		image_delete(app, KEY_DIR_MENU);
		image_delete(app, KEY_DIR_ASTER);
		image_delete(app, KEY_SENSOR_INIT);
		image_delete(app, KEY_DIR_ALL);
		image_delete(app, KEY_DIR_MAX);
		if(app.gamPha==KEY_DIR_SC_DN || app.gamPha==KEY_DIR_27){
			image_delete(app, 0);
			image_delete(app, KEY_DIR_SC_UP);
			image_delete(app, KEY_DIR_SC_DN);
			image_delete(app, KEY_DIR_1);
			image_delete(app, 11);
			image_delete(app, KEY_DIR_MOVE);
			image_delete(app, KEY_DIR_ANA_ALL2);
			image_delete(app, KEY_DIR_ANA_ALL);
			image_delete(app, 57);
			// Slots 1 and 2 go only in phase KEY_DIR_27 or when scr_hensu[299] is 0 or less, the
			// same cases in which map_img_set reloads slot 1.
			if(app.gamPha==KEY_DIR_27 || app.scr_hensu[299]<=0){
				image_delete(app, 1);
				image_delete(app, 2);
			}
		}
		// tex_tbl[299] holds the font's texture, so it is cleared along with the font.
		for(int i=0;i<1;i++){
			Resources.UnloadAsset(this.tex_font_res[i]);
			this.tex_font_res[i]=null;
			tex_tbl [299 + i] = null;
		}
		// Collecting, waiting for finalizers and collecting again lets UnloadUnusedAssets find the
		// textures released above.
		GC.Collect ();
		GC.WaitForPendingFinalizers ();
		GC.Collect ();
		Resources.UnloadUnusedAssets ();
	}
	//マップイメージセットファンクション
	public int map_img_set(GameLib app){
		int i;
		int ii=0;
		//メニュー
		if(map_img_set_cnt==Glb.Def.IMG_MAP_SET_FONT){
			for(i=0;i<1;i++){
				String fontname=RENTALIN.TEXT.no1630+i;
                // Loads from the asset bundle when one is loaded, otherwise from Resources.
                if (GSYS.assetBundleResources != null)
                {
                    this.tex_font_res[i] =
                        GSYS.assetBundleResources.LoadAsset(GSYS.getFileNameAssetBundleResources(fontname)) as UnityEngine.Font;
                    GSYS.setMaterialAssetBundleResources(this.tex_font_res[i].material);
                }
                else
                {
                    this.tex_font_res[i]=Resources.Load (fontname) as Font;
                }
				tex_tbl [299 + i] = (Texture2D)tex_font_res[i].material.mainTexture;
			}
			//名前入力の場合リロード
			if(NameInput.Null==false){
				NameInput.font_reload_flg=1;
			}
 			ii=1;
		}
		//背景・上空
		else if(map_img_set_cnt==Glb.Def.IMG_MAP_SET_JYOU){
			//タイトル
			if(app.gamPha>=5 && app.gamPha<=7){
				// draw_title's picture (2) and version (3), whole images: slots no1631/no1632, the two this run of slots skips between the font (no1630) and the first sheet (no1633).
				image_set_png(app, RENTALIN.TEXT.no1631, 2);
				image_set_png(app, RENTALIN.TEXT.no1632, 3);
			}
			image_ptn_set_name_png(app, RENTALIN.TEXT.no1633,KEY_DIR_ANA_ALL3,sys00_ptn,0,6,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, RENTALIN.TEXT.no1634,KEY_DIR_30,sys01_ptn,435,5,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, RENTALIN.TEXT.no1635,KEY_DIR_17,sys05_ptn,475,KEY_DIR_5,KEY_ALL_WORK_IDX);
			// These two sheets load only when map_img_free found them loaded; the flag is cleared
			// once they are back.
			if(app.gatya_img_load_flg!=0){
				image_ptn_set_name_png(app, RENTALIN.TEXT.no1636,KEY_DIR_SHARP,sys03_ptn,465,KEY_DIR_6,KEY_ALL_WORK_IDX);
				image_ptn_set_name_png(app, RENTALIN.TEXT.no1637,58,sys04_ptn,468,KEY_DIR_12,KEY_ALL_WORK_IDX);
				app.gatya_img_load_flg=0;
			}
			image_ptn_set_name_png(app, RENTALIN.TEXT.no1638,59,sys06_ptn,476,KEY_DIR_7,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, RENTALIN.TEXT.no1639,61,sys08_ptn,691,KEY_DIR_13,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, RENTALIN.TEXT.no1640,60,sys07_ptn,500,KEY_DIR_10,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, RENTALIN.TEXT.no1641,KEY_DIR_ANA_ALL4,sys09_ptn,1503,KEY_DIR_9,KEY_ALL_WORK_IDX);
			image_ptn_set_name_png(app, RENTALIN.TEXT.no1643,KEY_DIR_25,null,-1,KEY_DIR_11,KEY_ALL_WORK_IDX);
			if(app.gamPha==KEY_DIR_SC_DN){
				app_image_load();
			}
			menu_bup_img_set(app);

			ii=1;
		}
		//背景地上
		else if(map_img_set_cnt==Glb.Def.IMG_MAP_SET_HIJYOU){
			if(app.gamPha==KEY_DIR_SC_DN || app.gamPha==KEY_DIR_27){
				map_chr_img_set(app,app.scr_hensu[299]);
				// The font variant depends on whether the map number in scr_hensu[299] is 0 or
				// less.
				if(app.scr_hensu[299]<=0 && app.scr_hensu[299]!=99){
                    char_font_set(app, KEY_DIR_18);
				}
				else{
                    char_font_set(app, USER_KEY_BUTTON_MAX);
				}
				gctrl_map_png_set(app, app.scr_hensu[299],app.scr_hensu[300]);
				if(app.gamPha==KEY_DIR_27){
					image_ptn_set_name_png(app, RENTALIN.TEXT.no1644,1,worldmap_ptn,1510,11,KEY_ALL_WORK_IDX);
				}
				else if(app.scr_hensu[299]<=0){ 
					image_ptn_set_name_png(app, RENTALIN.TEXT.no1645,1,null,-1,11,KEY_ALL_WORK_IDX);
				}
			}
			ii=1;
		}
		GC.Collect ();
		GC.WaitForPendingFinalizers ();
		GC.Collect ();
		Resources.UnloadUnusedAssets ();
		// A call that loads nothing counts toward the limit; a call that loads a stage resets the
		// count.
		if (ii == 0){
			app.reset_cnt++;
			if (app.reset_cnt >= 10) {
				app.reset_cnt=0;
				ii=1;
			}
		}
		else{
			app.reset_cnt=0;
		}
		return ii;
	}
	
	/// <summary>
	/// Reports 1 whatever the size.
	/// </summary>
	private int check_free_size(GameLib app,int size){
		return 1;
	}
	private void clip_display(GameLib app,int x,int y,int wh,int ht){
	}
	private void reset_clip_display(GameLib app){
	}
	private int file_free_size(GameLib app){
        return 1;
	}
	private void _paint_err(GameLib app){
	}
    /// <summary>
    /// Resetting _selNum to -1 makes the next icade_config_ctrl frame take its first-frame path,
    /// which places the cursor on the stored settings.
    /// </summary>
    private void icade_config_init(GameLib app){
		app.sftKeyChg=3;
		app.sftKeyChg2=0;
		app.selOption=0;
        shared_data._selNum = -1;
		icade_active=true;
	}
	/// <summary>
	/// Runs one frame of the iCade settings screen. On the first frame (lev 1) the cursor is placed
	/// on each row's stored choice. When the selection changes (lev 2), the chosen button index is
	/// written into sys_save and saved. The three rows and their touch regions are drawn, and soft
	/// key 1 returns to phase KEY_DIR_3.
	/// </summary>
	private void icade_config_ctrl(GameLib app){
        //iCade設定画面
        shared_data.key_spr_not_draw=0;
		__setColor(app,0xffffff);
		if(japan){
			drawString_sub(app, "iCade 設定", screen_width/2, KEY_DIR_10, 1);
        }
        else{
			drawString_sub(app, "iCade Setting", screen_width/2, KEY_DIR_10, 1);
		}
		int x,y,i,j,w,h,intervalY,csr_flg,x2,y2,type,selNum,fntx,key_tag,col_par;
		//選択カーソル表示
		x = 176;
		y = 80;
		w = 608;
		h = 240;
		window_draw3(app, x, y, w, h, 8);
		x2 = x;
		y2 = y;
		if(shared_data.menu_select_flg!=0){
            shared_data.menu_select_flg=0;
        }
        int lev=0;
		if(shared_data._selNum==-1){
			shared_data._selNum=app.selOption;
			lev=1;
			check_dem_key_csr_pos_set(shared_data._selNum,-1);
        }
		if(lev==0){
			// A _selNum that differs from selOption after icade_opt_chk counts as a change and
			// plays the sound.
			icade_opt_chk(icade_opt_idx_cnt, icade_opt_syssave_idx,icade_opt_typ_tbl);
			if(app.selOption != shared_data._selNum){
				lev=2;
				snd_req_sub(app, KEY_DIR_10, 1);
			}
		}
		app.selOption=shared_data._selNum;
		int syssave;
		// sys_save index the option offsets are counted from; a row's slot is 101 + app.selOpt.
		int selOption_bseidx=101;
		//csr位置算出
		selOpt_selOptNum_set(app, app.selOption, selOption_bseidx, icade_opt_idx_cnt, icade_opt_syssave_idx);
		if(lev!=0){
			if(lev==1){
				type=icade_opt_typ_tbl[app.selOptIdx];
				switch(type){
				case 0:
					//ボタン
					app.selOption+=app.sys_save[selOption_bseidx+app.selOpt];
					break;
				case 1:
					//文字
					break;
				}
				shared_data._selNum=app.selOption;
				selOpt_selOptNum_set(app, app.selOption, selOption_bseidx, icade_opt_idx_cnt, icade_opt_syssave_idx);
			}
			else{
				type=icade_opt_typ_tbl[app.selOptIdx];
				switch(type){
				case 0:
                        // Stores the button index, so a two-button row saves 0 or 1.
                        app.sys_save[(int)(selOption_bseidx + app.selOpt)] = (sbyte)app.selOptNum;
					break;
				case 1:
					//シェイク
					break;
				}
				data_idx_save(app,app.sys_save, 0, 0, SYS_KEY_BUTTON_ON);
			}
			check_dem_key_csr_pos_set(shared_data._selNum,-1);
		}
		
		key_tag=0;
		selNum=0;
		//フォント位置
		x=208;y=112;
		intervalY=60;
		//フォント描画
		for(i=0;i<3;i++){
			syssave=app.sys_save[icade_opt_syssave_idx[i]];
			__setColor(app,0xfcff00);
			if(japan){
				drawString(icade_opt_str[i], x, y,-1,1);
            }
            else{
				drawString(eng_icade_opt_str[i], x, y,-1,1);
			}
			for(j=0;j<icade_opt_idx_cnt[i];j++){
				col_par=100;
				switch(icade_opt_typ_tbl[i]){
				case 0:
					//ボタン
					x2=x+300+(128*j);
					y2=y-KEY_DIR_2;
					w=100;
					h=60;
					fntx=x2+w/2;
					key_tag=11;
					__setColor(app, 0xffffff);
					if (check_dim_key_csr_x==j && check_dim_key_csr_y==i){
						col_par=icade_col_par_get();
						__setColor(app, icade_fnt_col_get());
					}
					csr_flg=0;
					if(j==0){
						// Button 0 stands for a stored 0 and button 1 for any non-zero value; the
						// one not matching is drawn grey.
						if(syssave!=0){
							csr_flg=1;
							__setColor(app, 0x808080);
						}
                        drawString_sub(app, RENTALIN.TEXT.no1646, fntx, y, 1);
					}
					else{
						if(syssave==0){
							csr_flg=1;
							__setColor(app, 0x808080);
						}
                        drawString_sub(app, RENTALIN.TEXT.no1647, fntx, y, 1);
					}
					break;
				case 1:
					//メッセージ速度
					x2=x+300;
					y2=y-KEY_DIR_2;
					w=228;
					h=60;
					fntx= (x2 + w / 2);
					key_tag=KEY_DIR_SC_UP;
					__setColor(app, 0xffffff);
					if (check_dim_key_csr_x==j && check_dim_key_csr_y==i){
						__setColor(app, icade_fnt_col_get());
					}
					// Stored speeds 4 to 11 map to the eight labels; other values draw no label.
					if(syssave>=4 && syssave<=11){
                        if (japan)
                        {
                            drawString_sub(app, icade_opt_btn_str[syssave - 4], fntx, y, 1);
                        }
                        else
                        {
                            drawString_sub(app, eng_icade_opt_btn_str[syssave - 4], fntx, y, 1);
                        }
					}
					break;
				}
				sys_key_req_num_tag(selNum, key_tag);
				// Region ids run 14 upward in the same flat order as selOption.
				sys_key_req(14+selNum, x2, y2, w, h, 1, 1);
				selNum++;
			}
			y+=intervalY;
		}
		//戻る(中央下)
		menu_ckpt_item_draw(app, 0,8,KEY_DIR_4,2,0,8);
		if((app.joyTrg & _KEY_DIR_SOFT1)!=0){
			snd_req_sub(app, KEY_DIR_11,1);
			app.selOption=app.selOpt=0;
			app.gamPha=KEY_DIR_3;
			// The iCade input stays active only when the first option slot is non-zero.
			if(app.sys_save[101]!=0){
				icade_active=true;
			}
			else{
				icade_active=false;
			}
		}
	}
	
	/// <summary>
	/// Converts the flat index selOption into row i, that row's sys_save offset from bseidx, and
	/// the position inside the row. For example, with row counts 2, 1, 1, selOption 2 gives row 1
	/// and position 0. selOption must be below the sum of the counts, as the loop has no other
	/// exit.
	/// </summary>
	private void selOpt_selOptNum_set(GameLib app,int selOption,int bseidx,sbyte[] idx_cnt_tbl,sbyte[] syssave_idx_tbl){
		int i=0;
		int idx,selOptAll;
		selOptAll=idx=0;
		//csr位置算出
		while(true){
			idx=idx_cnt_tbl[i];
			if(selOption<selOptAll+idx){
				break;
			}
			selOptAll+=idx;
			i++;
		}
		int syssave=syssave_idx_tbl[i];
		app.selOptIdx=i;
		app.selOpt=syssave - bseidx;
		app.selOptNum=selOption-selOptAll;
	}

	//時刻を現在時刻にセット
	private void set_ueki_time(GameLib app, int ueki_idx){
		System.DateTime dt = System.DateTime.UtcNow;
		app.scr_hensu[3410+ueki_idx]=(short)dt.Year;
		app.scr_hensu[3413+ueki_idx]=(short)dt.Month;
		app.scr_hensu[3416+ueki_idx]=(short)dt.Day;
		app.scr_hensu[3419+ueki_idx]=(short)dt.Hour;
		app.scr_hensu[3422+ueki_idx]=(short)dt.Minute;
		app.scr_hensu[3425+ueki_idx]=(short)dt.Second;
	}
	//育成材使用した時、時刻を更新
	private void use_seichouzai(GameLib app, int ueki_idx){
		System.DateTime now_dt = new System.DateTime (
			app.scr_hensu [3410 + ueki_idx],
			app.scr_hensu [3413 + ueki_idx],
			app.scr_hensu [3416 + ueki_idx],
			app.scr_hensu [3419 + ueki_idx],
			app.scr_hensu [3422 + ueki_idx],
			app.scr_hensu [3425 + ueki_idx]);
		now_dt = now_dt.AddDays (-1);
		app.scr_hensu[3410+ueki_idx]=(short)now_dt.Year;
		app.scr_hensu[3413+ueki_idx]=(short)now_dt.Month;
		app.scr_hensu[3416+ueki_idx]=(short)now_dt.Day;
		app.scr_hensu[3419+ueki_idx]=(short)now_dt.Hour;
		app.scr_hensu[3422+ueki_idx]=(short)now_dt.Minute;
		app.scr_hensu[3425+ueki_idx]=(short)now_dt.Second;
	}
	//玉座の時間チェック
	public void ueki_time_reset_chk(GameLib app){
		int i;
		DateTime now_dt = System.DateTime.UtcNow;
		DateTime use_dt;
		for(i=0;i<3;i++){
			if (app.scr_hensu [3401 + i] >= KEY_DIR_9) {
				use_dt = new System.DateTime (
					app.scr_hensu [3410 + i],
					app.scr_hensu [3413 + i],
					app.scr_hensu [3416 + i],
					app.scr_hensu [3419 + i],
					app.scr_hensu [3422 + i],
					app.scr_hensu [3425 + i]);
				var st = now_dt - use_dt;
				if (st.TotalSeconds < 0) {
					//過去には戻れない
					set_ueki_time(app,i);
				}
            }
        }
	}
    //玉座の時間算出　mode：0時間、1分、2秒
    private int ueki_time_get(GameLib app, int ueki_idx, int mode)
    {
        int ret=0;
        DateTime use_dt=new System.DateTime(
            app.scr_hensu[3410+ueki_idx],
            app.scr_hensu[3413+ueki_idx],
            app.scr_hensu[3416+ueki_idx],
            app.scr_hensu[3419+ueki_idx],
            app.scr_hensu[3422+ueki_idx],
            app.scr_hensu[3425+ueki_idx]);
		DateTime now_dt = System.DateTime.UtcNow;
        var st = now_dt - use_dt;
		if (st.TotalDays >= 1) {
			ret = 0;
		} else if (mode == 0) {
			ret = (int)(ueki_syuukaku_time [app.scr_hensu [3401 + ueki_idx] - KEY_DIR_9] - st.TotalHours);
			if(ret<0){
				ret=0;
			}
		} else if(mode==1){
			ret = (int)((ueki_syuukaku_time [app.scr_hensu [3401 + ueki_idx] - KEY_DIR_9] * 60 - st.TotalMinutes) % 60);
			if(ret<0){
				ret=0;
			}
		}else if(mode==2){
			ret = (int)((ueki_syuukaku_time [app.scr_hensu [3401 + ueki_idx] - KEY_DIR_9] * 3600 - st.TotalSeconds) % 60);
			if(ret<0){
				ret=0;
			}
		}
        return ret;
    }
}
