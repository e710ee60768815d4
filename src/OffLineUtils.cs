/*
 * Reads and writes JSON files and saves downloaded bundle bytes to disk, creating any missing
 * directories along the file's path first.
 */
using System;
using System.IO;
using UnityEngine;


public class OffLineUtils {

	public static JSONObject readFileJSON(string path){

		try{
				string file = File.ReadAllText(path);
				JSONObject jsonObject = new JSONObject(file,false);

				return jsonObject ;
		}
		catch(Exception e){
			// Any read or parse exception is logged and the method returns null.
			Debug.LogError("readFileJSON Error :"+e.Message);
		}	

		return null ;
	}

	public static void writeFileJSON(JSONObject file, string path){

		try{
			File.WriteAllText(path, file.print(true));

		}
		catch(Exception e){
			Debug.LogError(e.Message+path);

		}


	}

	public static void writeBundleFromWWW(WWW www, string path, string basePath = ""){

		// The folder part is the path up to its last '/'; a path with no '/' makes Substring
		// throw. For "Bundles/ui/hero.unity3d" the folders Bundles/ and Bundles/ui/ are created
		// under basePath.
		CreateCompletePathWithBase(path.Substring(0,path.LastIndexOf('/')),basePath);

		File.WriteAllBytes(basePath+path, www.bytes);
	}

	public static void CreateCompletePath(string path)
	{
		string[] ro_Parents = path.Split('/');
		string h_CurrentPath = string.Empty;

		foreach (string h_Parent in ro_Parents)
		{
			h_CurrentPath = h_CurrentPath + h_Parent + "/";
			DirectoryInfo ro_Info = new DirectoryInfo(path);
			if (!ro_Info.Exists)
			{
				Directory.CreateDirectory( h_CurrentPath );
			}
		}
	}

	public static void CreateCompletePathWithBase(string path, string basePath)
	{
		string[] ro_Parents = path.Split('/');
		string h_CurrentPath = string.Empty;

		foreach (string h_Parent in ro_Parents)
		{
			h_CurrentPath = h_CurrentPath + h_Parent + "/";
			// The check is on the full path, so once it exists nothing is created; otherwise each
			// prefix is created in turn, shallowest first.
			DirectoryInfo ro_Info = new DirectoryInfo(basePath+path);
			if (!ro_Info.Exists)
			{
				Directory.CreateDirectory( basePath+h_CurrentPath );
			}
		}
	}

}
