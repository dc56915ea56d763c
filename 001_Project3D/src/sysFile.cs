/*
 * Reads binary data stored as Unity TextAssets and writes byte buffers out as files under
 * Glb.Wk.app_dir. Reads come from GSYS.assetBundleResources when it is set and from Resources
 * otherwise. Before loading, each reader strips everything from the first dot of the name, adding
 * ".bin" first when there is none, because assets are looked up by name without an extension.
 * Failures are reported only through the static err_msg, and every reader sets
 * GSYS.res_unload_req_flg to 1 when it finishes. fread_buff returns the shared static buff, so its
 * contents must be used before the next fread_buff call overwrites them; the fread overloads
 * return a new array or fill the caller's buffer.
 */
using UnityEngine;
using System; //String
using System.IO; //Directory, File ...
using System.Collections.Generic;//list

using UnityEngine.UI;

public class sysFile{

    /// <summary>
    /// Shared 409600-byte target of fread_buff. An asset longer than this makes BlockCopy throw,
    /// and the catch then leaves len at 0.
    /// </summary>
    public static byte [] buff = new byte[40960 * 10];
    /// <summary>
    /// Holds the text of the most recent exception. It is never cleared on success, so it can still
    /// describe an earlier call.
    /// </summary>
    public static string err_msg;

    public sysFile(){
    }
	//--------------------------------------------------------------
	//バッファファイルの保存
	//--------------------------------------------------------------
	public static int fwrite(string fname,byte [] buf,int size){
		int i;
		
		FileStream exec_bin = null;

		i = 0;

		//拡張子チェック-----
		int num = fname.IndexOf(".");
		if (num == -1) {
			// A name with no dot gets ".bmp", so "shot" is written as "shot.bmp". A name that
			// already has any dot is kept as given.
			fname = fname + ".bmp";
		}
		//-------------------
		
		try{			
			// FileMode.Create replaces an existing file. The path is app_dir and fname joined by
			// plain concatenation, with no separator added.
			exec_bin = new FileStream(Glb.Wk.app_dir + fname, FileMode.Create,FileAccess.Write);
			
			// Writes the first size bytes of buf. A size larger than buf throws inside the try and
			// ends up only in err_msg.
			exec_bin.Write(buf,0,size);
		}catch(Exception e){
			err_msg = e.ToString();
		}finally{
			if(exec_bin != null){
				exec_bin.Close();
				exec_bin.Dispose();
			}
		}
		
		// i is never changed, so the result is 0 whether or not the write succeeded; only err_msg
		// tells the difference.
		return i;
	}
	//--------------------------------------------------------------
	//バッファファイルの読み込み
	//--------------------------------------------------------------
    public static byte[] fread_buff(string name, out int len, bool japan = true, int res_mode = 0) {

		string fname = name;
        FileStream exec_bin = null;
        TextAsset textAsset = null;
        int en = 0;

        fname = name;

        if (!japan)
        {
            // Only non-Japanese reads of names containing "set1" are redirected, so "set1_00"
            // becomes "eset1_00" and en marks that a fallback is possible.
            int pos = fname.IndexOf("set1");
            if (pos >= 0)
            {
                fname = "e" + name;
                en = 1;
            }
        }

        //拡張子チェック-----
        int num = fname.IndexOf(".");
		if (num == -1) {
			fname = fname + ".bin";
		}
		//-------------------
		num   = fname.IndexOf(".");
		// Keeps the text before the first dot, so "eset1_00.bin" becomes "eset1_00" and "a.b.c"
		// becomes "a".
		fname = fname.Substring(0,num);
		
		len = 0;
		
		try{
            if (res_mode == 0)
            {
                //普段読み込み
                if (GSYS.assetBundleResources != null)
                {
                    // fname: the "e" variant for English, without the extension (as the fread
                    // overloads load); the retry below goes back to the caller's name.
                    textAsset = GSYS.assetBundleResources.LoadAsset(fname) as TextAsset;
                }
                else
                {
                    textAsset = Resources.Load(fname) as TextAsset;
                }
            }
            else
            {
                //res から強制読み込み
                textAsset = Resources.Load(fname) as TextAsset;
            }
            // A missing asset leaves len at 0, and buff keeps whatever an earlier call put there.
            if (textAsset != null) {
                Buffer.BlockCopy(textAsset.bytes, 0, buff, 0, textAsset.bytes.Length);
                len = textAsset.bytes.Length;
            }
		}catch(Exception e){
			err_msg = e.ToString();
            len = 0;
        }finally{
			if(exec_bin != null){
				exec_bin.Close();
				exec_bin.Dispose();
				exec_bin = null;
			}
            textAsset = null;
        }
        // The retry runs only when a "set1" name was turned into its "e" variant and nothing was
        // read: the caller's own name is read instead, and a second miss leaves len at 0.
        if (en != 0 && len == 0) {
            //読み込めない場合は再度読みに行く

            try{
                if (GSYS.assetBundleResources != null) {
                    // name is passed exactly as the caller gave it, without the extension
                    // stripping applied to fname.
                    textAsset = GSYS.assetBundleResources.LoadAsset(name) as TextAsset;
                } else {
                    textAsset = Resources.Load(name) as TextAsset;
                }
                if (textAsset != null) {
                    Buffer.BlockCopy(textAsset.bytes, 0, buff, 0, textAsset.bytes.Length);
                    len = textAsset.bytes.Length;
                }
            } catch (Exception e){
                err_msg = e.ToString();
                len = 0;
            }finally{
                if (exec_bin != null) {
                    exec_bin.Close();
                    exec_bin.Dispose();
                    exec_bin = null;
                }
                textAsset = null;
            }
            
        }
		// Set after every call, including those that loaded nothing.
		GSYS.res_unload_req_flg = 1;
		return buff;
	}
	//--------------------------------------------------------------
	//バッファファイルの読み込み
	//--------------------------------------------------------------
	public static byte[] fread(string name) {

		string fname = name;
        FileStream exec_bin = null;
        BinaryReader br = null;
        byte[] buf = null;
        TextAsset textAsset = null;

        int num = fname.IndexOf(".");
		if (num == -1) {
			fname = fname + ".bin";
		}
		num   = fname.IndexOf(".");
		fname = fname.Substring(0,num);
		
		try{
            if (GSYS.assetBundleResources != null) {
                textAsset = GSYS.assetBundleResources.LoadAsset(fname) as TextAsset;
            } else {
                textAsset = Resources.Load(fname) as TextAsset;
            }
            // When no asset is found, textAsset is null and reading its bytes throws. The catch
            // then leaves buf null, so callers get null on any failure.
            Stream stream = new MemoryStream(textAsset.bytes);
            br = new BinaryReader(stream);
            // Copies the whole asset into a new array, so the result does not share the
            // TextAsset's storage.
            buf = br.ReadBytes((int)br.BaseStream.Length);
            stream.Close();
            stream.Dispose();
            stream = null;
        }catch(Exception e){
			err_msg = e.ToString();
		}finally{
			if(br != null){
				br.Close();
				br = null;
			}
			if(exec_bin != null){
				exec_bin.Close();
				exec_bin.Dispose();
				exec_bin = null;
			}
			textAsset = null;
		}
		GSYS.res_unload_req_flg = 1;
		return buf;
	}
	//--------------------------------------------------------------
	//バッファファイルの読み込み
	//--------------------------------------------------------------
	public static int fread(string name,byte [] buf){

		string fname = name;
        MemoryStream exec_bin = null;
        TextAsset textAsset = null;

        int num = fname.IndexOf(".");
		if (num == -1) {
			fname = fname + ".bin";
		}
		num   = fname.IndexOf(".");
		fname = fname.Substring(0,num);
		
		int ofs = 0;
		int result;
		int len,tlen;
		
		try{
            if (GSYS.assetBundleResources != null) {
                textAsset = GSYS.assetBundleResources.LoadAsset(fname) as TextAsset;
            } else {
                textAsset = Resources.Load(fname) as TextAsset;
            }
            tlen = len = textAsset.bytes.Length;
            exec_bin = new MemoryStream(textAsset.bytes);

            // Loops until every byte of the asset is copied into buf from index 0. If buf is
            // shorter than the asset, Read throws and the catch makes the result 0.
            while (len > 0) {
                result = exec_bin.Read(buf, ofs, len);

                ofs += result;
                len -= result;
            }
        }catch(Exception e){
            ofs = 0;
            err_msg = e.ToString();
		}finally{
			if(exec_bin != null){
				exec_bin.Close();
				exec_bin.Dispose();
				exec_bin = null;
			}
            textAsset = null;
        }
		GSYS.res_unload_req_flg = 1;
		return ofs;
	}
	//--------------------------------------------------------------
	//バッファファイルの部分読み込み
	//--------------------------------------------------------------
	public static int fread(string name,byte [] buf,int st,int size){

		string fname = name;
        MemoryStream exec_bin = null;
        TextAsset textAsset = null;

        int num = fname.IndexOf(".");
		if (num == -1) {
			fname = fname + ".bin";
		}
		num   = fname.IndexOf(".");
		fname = fname.Substring(0,num);
		
		// Copying starts at the beginning of the asset and at index st of buf, and the returned
		// value is st plus the bytes copied. For example, with st=100, size=80 and a 50-byte
		// asset, one Read copies 50 bytes and the call returns 150.
		int ofs = st;
		int result,tlen;
		
		try{
            if (GSYS.assetBundleResources != null) {
                textAsset = GSYS.assetBundleResources.LoadAsset(fname) as TextAsset;
            } else {
                textAsset = Resources.Load(fname) as TextAsset;
            }
            tlen = textAsset.bytes.Length;
            exec_bin = new MemoryStream(textAsset.bytes);

            // Stops when size bytes have been copied or the asset runs out, whichever comes first.
            // In the example above, tlen reaches 0 while size is still 30.
            while (size > 0 && tlen > 0) {
                result = exec_bin.Read(buf, ofs, size);

                ofs += result;
                tlen -= result;
                size -= result;
            }
        }catch(Exception e){
            // On any exception the result is 0, not st, even when st is nonzero.
            ofs = 0;
            err_msg = e.ToString();
		}finally{
			if(exec_bin != null){
				exec_bin.Close();
				exec_bin.Dispose();
				exec_bin = null;
			}
            textAsset = null;
        }
        GSYS.res_unload_req_flg = 1;
        return ofs;
	}
}
