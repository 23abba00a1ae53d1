/*
 * Finds, loads and caches game assets. ReadConfig parses a JSON config into Config. CheckDir then
 * builds the directory paths from Config.EXTERNAL_RES. The image loaders read either device files
 * under those paths or Unity Resources. GetIcon and GetPrefab store what they load in the static
 * allResource dictionary, and the Free methods remove entries again. LoadAllResNameFromDat fills a
 * separate id-to-name table that GetResourceName reads.
 */
using System.IO;
using System.IO.Compression;
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

/**
 * 用于判断资源类型，加载指定资源
 */
public class Resource: MonoBehaviour {
	
	public static string R_DIR = "AllRes/";
	public static string S_DIR = (Application.dataPath+"/pc_data/");
	public static string I_DIR;
	
	/// <summary>
	/// CheckDir prepends S_DIR to each of these, so a second call would stack the prefix, e.g.
	/// AllRes/AllRes/i/.
	/// </summary>
	public static string IMAGE_DIR = "i/";
	public static string AUDIO_DIR = "au/";
	public static string DAT_DIR = "d/";
	public static string ACTOR_DIR = "a/";
	public static string SCENE_DIR = "sc/";
	public static string SKILL_DIR = "sk/";
	public static string EFFECT_DIR = "ef/";
	public static string AI_DIR = "bt/";
	public static string GUIDE_DIR = "st/";
	 
	
	//全部资源id对应的资源
	static Dictionary<string,GameResource> allResource = new Dictionary<string,GameResource>();
	//key 资源id，value，资源名字
	static Dictionary<int,string> allResName = new Dictionary<int, string>();
	
	public static Material logoEffectMat;
	public static Texture2D guiFullScreenBGTexture = null;
	
	public static string curLoadingTips;
	
	/// <summary>
	/// Reads Config.EXTERNAL_RES, which ReadConfig sets, so the paths are right only after
	/// ReadConfig has run. With internal resources IMAGE_DIR becomes AllRes/i/.
	/// </summary>
	public static void CheckDir()
	{
		if(Config.EXTERNAL_RES)
		{
			string dir = DeviceInterface.GetSDDir();
			Debug.Log("sddir="+dir);
			
			R_DIR = "file:"+dir+"/quabevel/tlbz/";
			S_DIR = dir+"/quabevel/tlbz/";
			I_DIR = dir+"/quabevel/tlbz/PrintScreen/";
		}else
		{
			R_DIR = "AllRes/";
			S_DIR = "AllRes/";
		}
		
		IMAGE_DIR = S_DIR + IMAGE_DIR;
		AUDIO_DIR = S_DIR + AUDIO_DIR;
		DAT_DIR = S_DIR + DAT_DIR;
		ACTOR_DIR = S_DIR + ACTOR_DIR;
		SCENE_DIR = S_DIR + SCENE_DIR;
		SKILL_DIR = S_DIR + SKILL_DIR;
		EFFECT_DIR = S_DIR + EFFECT_DIR;
		AI_DIR = S_DIR + AI_DIR;
        GUIDE_DIR = S_DIR + GUIDE_DIR;
	}
	
	/// <summary>
	/// Reads a short count, then that many records of int id, int type and string name, keeping
	/// only the first name for each id. A read error is logged and ends the loop, and the records
	/// already read stay in the table.
	/// </summary>
	public static void LoadAllResNameFromDat()
	{
		FileIO dat = new FileIO("ti_sucai.dat",true);
		if(dat.CheckFile())
		{
			try
			{
				int count = dat.GetShort();
				Debug.Log("ti_sucai = "+count);
				for(int i=0;i<count;i++)
				{
					int tid = dat.GetInt();
					int type = dat.GetInt();
					string name = dat.GetString();
					if (!allResName.ContainsKey(tid))
					{
						allResName.Add(tid,name);
					}
				}
			}catch(Exception e)
			{
				Debug.Log(e.ToString());
			}
			data = null;
			dat.Close();
		}
	}
	
	
	
	/// <summary>
	/// Tries the language path first, then the shared one. For example, dir Bag/, language cn and
	/// name btn give UI/Bag/cn/btn, then UI/Bag/btn, so dir must be empty or end with a slash.
	/// </summary>
	public static Sprite LoadSprite(string strName,string dir="")
    {
        Sprite spr = null;
		string name = "UI/"+dir+Config.language+"/"+strName;
		
		spr = (Sprite)Resources.Load(name,typeof(Sprite));
        if (spr == null)
        {
            name = "UI/" + dir + strName;
            spr = (Sprite)Resources.Load(name, typeof(Sprite));
        }
        	
		return spr;
    }
	public static Texture2D LoadUI(string strName,string dir="")
	{
		Texture2D ui = null;
		string name = "UI/"+dir+Config.language+"/"+strName;
		
		ui = (Texture2D)Resources.Load(name,typeof(Texture2D));
		if(ui == null)
		{
			name = "UI/"+dir+strName;
			ui = (Texture2D)Resources.Load(name,typeof(Texture2D));
		}
		return ui;
	}
    /// <summary>
    /// Not cached: every call instantiates a new copy, and null comes back when neither layout path
    /// exists.
    /// </summary>
    public static GameObject LoadLayout(string name)
    {
        UnityEngine.Object ui = null;
        string strName = "Layout/" + Config.language + "/" + name;
        ui = Resources.Load(strName, typeof(GameObject));
        if (ui == null)
        {
            strName = "Layout/" + name;
            ui = Resources.Load(strName, typeof(GameObject));
        }
        if (ui != null)
            return Instantiate(ui) as GameObject;
        return null;
    }
	//获取图标
	public static Texture2D GetIcon(string id,int w,int h,bool minmip = false,bool linear = false)
	{	
		// A cache hit calls Process(true) and returns the stored texture. A miss loads from files
		// or Resources according to Config.EXTERNAL_RES and caches the result with the value 10.
		if(id == null || id == string.Empty)
			return null;
		if(allResource.ContainsKey(id))
		{
			GameResource res = allResource[id];
			res.Process(true);
			return res.tex;
		}
		Texture2D tex= null;
		if(Config.EXTERNAL_RES)
		{
			tex = ImageFile_ExtraRes(id,w,h,minmip,linear);
		}else
		{
			tex = ImageFile(id,w,h,minmip,linear);
		}
		
		// A missing image is replaced by the _icon texture, which is cached under _icon only, so a
		// later call with the same id searches the files again.
		if(tex == null)
		{
			id = "_icon";
			if(allResource.ContainsKey(id))
			{
				GameResource res = allResource[id];
				res.Process(true);
				return res.tex;
			}
			
			if(Config.EXTERNAL_RES)
			{
				tex = ImageFile_ExtraRes(id,w,h,minmip,linear);
			}else
			{
				tex = ImageFile(id,w,h,minmip,linear);
			}
			allResource.Add(id,new GameResource(tex,10));
		}else
		{
			allResource.Add(id,new GameResource(tex,10));
		}
		return tex;	
	}
	
	static FileStream fs;
	static byte[] data;
	/// <summary>
	/// Checks the shared file before the language file, the reverse of LoadSprite. w and h only
	/// size the initial texture, because LoadImage resizes it to the decoded image.
	/// </summary>
	public static Texture2D ImageFile_ExtraRes(string name,int w,int h,bool minmip = false,bool linear = false)
	{		
		string strName = IMAGE_DIR+name+".i";  
		if(!File.Exists(strName))
		{		
			strName = IMAGE_DIR+Config.language+"/"+name+".i"; 
			if(!File.Exists(strName))
			{		
				Debug.Log("Resource:ImageFile:图标文件不存在！！！");		
				return null;
			}
		}
			
		fs = File.OpenRead(strName);
		data = new byte[fs.Length];	
		fs.Read(data,0,(int)fs.Length);
		
      	// Overwrites the first eight bytes with a fixed header before decoding, so a file shorter
      	// than eight bytes throws here.
      	data[0]= (byte)0x89;
      	data[1]= (byte)0x50;
      	data[2]= (byte)0x4E;
      	data[3]= (byte)0x47;
      	data[4]= (byte)0x0D;
      	data[5]= (byte)0x0A;
      	data[6]= (byte)0x1A;
      	data[7]= (byte)0x0A;

		Texture2D tex = new Texture2D(w,h,TextureFormat.ARGB32,minmip,linear);
	 	tex.LoadImage(data);	
		data = null;
		if(fs != null)
		{	
			fs.Flush();
			fs.Dispose();
			fs.Close();			
			fs = null;
		}
		return tex;
	}
	
	
	/// <summary>
	/// Resources counterpart of ImageFile_ExtraRes, with the same lookup order and header rewrite.
	/// It unloads the TextAsset once the texture is built.
	/// </summary>
	public static Texture2D ImageFile(string name,int w,int h,bool minmip = false,bool linear = false)
	{
		TextAsset data = (TextAsset)Resources.Load(IMAGE_DIR+name+".i",typeof(TextAsset));
		
		if(data == null)
		{		
			data = (TextAsset)Resources.Load(IMAGE_DIR+Config.language+"/"+name+".i",typeof(TextAsset));
			
			if(data == null)
			{		
				return null;
			}
		}
		
		byte[] _data =  data.bytes;
      	_data[0]= (byte)0x89;
      	_data[1]= (byte)0x50;
      	_data[2]= (byte)0x4E;
      	_data[3]= (byte)0x47;
      	_data[4]= (byte)0x0D;
      	_data[5]= (byte)0x0A;
      	_data[6]= (byte)0x1A;
      	_data[7]= (byte)0x0A;

		Texture2D tex = new Texture2D(w,h,TextureFormat.ARGB32,minmip,linear);
	 	tex.LoadImage(_data);	
		_data = null;
		Resources.UnloadAsset(data);
		data = null;
		return tex;
	}
	
	//获取预制物体
	public static GameObject GetPrefab(string name)
	{
		// On a miss it loads from Prefab/ and caches the result with the value 20, even when the
		// load returned null.
		if(name == null || name == string.Empty)
			return null;
		if(allResource.ContainsKey(name))
		{	
			allResource[name].Process(true);
			return allResource[name].go;
		}
		
		GameObject go = (GameObject)Resources.Load("Prefab/"+name,typeof(GameObject));
		GameResource res = new GameResource(go,20);
		allResource.Add(name,res);			
		return go;
	}
	
	/// <summary>
	/// Unknown ids give the string "null", not a null reference, and the table stays empty until
	/// LoadAllResNameFromDat runs.
	/// </summary>
	public static string GetResourceName(int resID)
	{
		if (allResName.ContainsKey(resID))
			return allResName[resID];
		else
			return "null";		
	}
	
	//释放图标
	public static void FreeIcon(string name)
	{
		FreeResouce(name);
	}
	
	//释放预制物体
	public static void FreePrefab(string name)
	{
		FreeResouce(name);
	}
	
	/// <summary>
	/// Opening and closing a reader only tests whether the external config.txt can be read. Any
	/// exception falls back to the config TextAsset.
	/// </summary>
	public static void ReadConfig()
	{
		bool loadInner = false;
		string content = string.Empty;
		string dir = DeviceInterface.GetSDDir();
		Debug.Log("sddir="+dir);		
		string path = dir+"/quabevel/tlbz/";
		Debug.Log(path);
		try
		{	
			//如果外部文件不存在，则使用工程内文件
			System.IO.StreamReader reader = null;
			reader = new System.IO.StreamReader(path + "config.txt");
			reader.Close();
		}
		catch(Exception e)
		{
			Debug.LogError(e.ToString());
			loadInner = true;
		}
		if(loadInner)
		{
			TextAsset asset =(TextAsset)Resources.Load("config",typeof(TextAsset));			
			content = asset.text;
			Resources.UnloadAsset(asset);
			asset = null;
		}else
		{
			string str = path + "config.txt";			
			var fs = new System.IO.StreamReader(str);
			//读取内容
			if(fs != null)
			{
               	content = fs.ReadToEnd();
				fs.Close();
				fs = null;
			}
		}
		// Every key read below must exist and hold a string, or the lookup or cast throws. Flags
		// are true only when the value parses to 1, so "0" or "2" give false.
		Dictionary<string,object>dic = MicroJSON.Deserialize(content) as Dictionary<string,object>; 
		
		Config.isDebugLog = int.Parse((string)dic["debug_log"]) ==1 ? true:false;
		Debuger.EnableLog = Config.isDebugLog;
		
		Config.ver = (string)dic["client_ver"];
		Config.resourceVer = (string)dic["res_ver"];
		Config.buildTime = (string)dic["build_time"];
		Config.CHANNEL_ID = (string)dic["channel_id"];
		Config.CHANNEL_NAME = (string)dic["channel_name"];
		Config.EXTERNAL_RES = int.Parse((string)dic["extra_res"]) == 1? true :false;
		Config.DEVICE_ID = DeviceInterface.GetDeviceID();
		NetManager.SetAwardUrl((string)dic["award_url"]);
		Config.enablePay = int.Parse((string)dic["enable_pay"]) == 1? true :false;
		MainGUI.EnableAssist = int.Parse((string)dic["enable_assit"]) == 1? true :false;
		Config.EnableGuide = int.Parse((string)dic["enable_guide"]) == 1? true :false;
		Config.language = (string)dic["lang"];
		dic = null;
		
		Debug.LogError("ExternalRes = "+Config.EXTERNAL_RES);
	}
	
	
	/// <summary>
	/// Empties the cache without calling Process on any entry.
	/// </summary>
	public static void FreeAllResouces()
	{
		allResource.Clear();
	}
	
	/// <summary>
	/// The entry is removed only when Process(false) returns true; otherwise it stays cached.
	/// </summary>
	static void FreeResouce(string name)
	{
		if(name == null || name == string.Empty)
			return;

        if (allResource.ContainsKey(name) && allResource[name].Process(false))
        {
            allResource.Remove(name);
        }
	}
}
