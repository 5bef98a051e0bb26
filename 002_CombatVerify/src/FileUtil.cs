/*
 * Appends lines to, reads lines from and deletes text files under Application.persistentDataPath,
 * each addressed by file name.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public static class FileUtil
{
	/// <summary>
	/// 打开文件
	/// </summary>
	/// <param name='name'>Name.</param>
	/// <param name='info'>Info.</param>
	public static void OpenFile(string name, string info)
	{
		StreamWriter sw;	
		FileInfo t = new FileInfo(Application.persistentDataPath + "//" + name);	
		// Creates the file on first use and otherwise appends, so each call adds one line after
		// the existing content.
		if (!t.Exists) {		
			sw = t.CreateText();
		} else {		
			sw = t.AppendText();
		}
		sw.WriteLine(info);
		sw.Close();
		sw.Dispose();
	}
	
	/// <summary>
	/// 加载文件
	/// </summary>
	/// <returns>The file.</returns>
	/// <param name='name'>Name.</param>
	public static ArrayList LoadFile(string name)
	{
		StreamReader sr = null;
		try {
			// Any failure to open the file, including a missing file, returns null rather than an
			// empty list.
			sr = File.OpenText(Application.persistentDataPath + "//" + name);	
		} catch(Exception) {
			return null;
		}		
		string line;
		ArrayList arrlist = new ArrayList();		
		// Each element is one line as a string, without its line terminator.
		while ((line = sr.ReadLine()) != null) {
			arrlist.Add(line);	
		}	
		sr.Close();
		sr.Dispose();	
		return arrlist;	
	}
	
	/// <summary>
	/// 删除文件
	/// </summary>
	/// <param name='name'>Name.</param>
	public static void DeleteFile(string name)
	{
		File.Delete(Application.persistentDataPath + "//" + name);		
	}	
}
