/*
 * Creates nested directories and runs a device-bound key check. generateDaKey writes the SHA-1 of
 * the device identifier, interleaved with PersistantData hashK, to utilsSave.txt under
 * persistentDataPath. checkKey recomputes that hash and compares it with the file, so it returns
 * true only after generateDaKey has written a matching file on this device.
 */
using UnityEngine;
using System.IO;
using System.Security.Cryptography;
using System.Text;


public class Utils : MonoBehaviour {
	
	
	/// <summary>
	/// Splits on '/' and extends the prefix one segment at a time, creating each level; exceptions
	/// are logged and the loop continues.
	/// </summary>
	public static void CreateCompletePath(string path)
	{
		 string[] dirs = path.Split('/');
		
		
		 string finalPath=string.Empty;
		
		 foreach (string dir in dirs) {
		   finalPath += dir + '/';
			
		  try
		  {
		    DirectoryInfo di = new DirectoryInfo(path);
		     
		    if(!di.Exists)
		     Directory.CreateDirectory(finalPath);
		  }
		  catch (System.Exception e)
		  {
		     Debug.Log("error : " + e.ToString()); 
		  }
		 }
	}
	
	
	public static bool checkKey()
	{
	   byte[] ba = Encoding.Unicode.GetBytes(draftKK(SystemInfo.deviceUniqueIdentifier).ToCharArray());
	
	   SHA1 sha = new SHA1CryptoServiceProvider();
	   byte[] hash = sha.ComputeHash(ba);
		
		try{
		  byte[] b = File.ReadAllBytes(Application.persistentDataPath + "/utilsSave.txt");
		
		// Compares only the 20 hash bytes, so extra file bytes are ignored; a shorter file throws
		// out of range, which is caught and returns false.
		for(int i=0;i<hash.Length;++i){
	     if(hash[i] != b[i])
	       return false;
		}
		return true;
		}catch(System.Exception){
		  Debug.LogError("Couldnd read or open File : utilsSave.txt");
		  return false;
		}
	}
	
	public static void generateDaKey()
	{
	   byte[] ba = Encoding.Unicode.GetBytes(draftKK(SystemInfo.deviceUniqueIdentifier).ToCharArray());
	   SHA1 sha = new SHA1CryptoServiceProvider();
	   byte[] hash = sha.ComputeHash(ba);
		
		try{
		  File.WriteAllBytes(Application.persistentDataPath + "/utilsSave.txt",hash);
		}catch(System.Exception){
		  Debug.LogError("Couldnd write File : utilsSave.txt");
		}
	}
	
	/// <summary>
	/// Alternates each id character with the hashK element at the same index; once hashK runs out,
	/// the remaining id characters are appended alone.
	/// </summary>
	private static string draftKK(string id)
	{
	   string ride = string.Empty;
	    for(int i=0;i<id.Length;++i)
		{
	      ride += id[i];
          if(PersistantData.Instance.hashK.Length > i)
	 	     ride +=PersistantData.Instance.hashK[i];
		}
	   return ride;
	}
}
