/*
 * Captures Unity error logs into a per-user file under persistent data, and on start uploads any
 * file left from an earlier run. HandleLog queues error text in mWriteTxt, and Update appends the
 * queue to the file only once startLog is set. startLog is set at once when no old file exists, or
 * after the upload coroutine finishes and deletes the file. Log keeps a short in-memory tail of
 * recent lines.
 */
using UnityEngine;
using System.Collections;
using TorleVan.Utils;
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;

public class OutLog : MonoBehaviour 
{
    private static List<string> mLines = new List<string>();
    private static List<string> mWriteTxt = new List<string>();
    
    private string outpath;
	public string url;
	private bool startLog;
    private string filename;

    void Start()
	{
        filename = "AMG1_" + PlayerPrefs.GetString(Tag.USER_ID);
        outpath = Application.persistentDataPath + "/" + filename;

        // Registered before the upload starts, so errors raised during it are queued and written
        // once startLog turns true.
        Application.RegisterLogCallback(new Application.LogCallback(HandleLog));
        if (File.Exists(outpath))
	    {
            StartCoroutine("UpFileToSever", outpath);
        }
        else
	    {
            startLog = true;
        }
    }

    void Update()
    {   
        if (mWriteTxt.Count > 0 && startLog)
        {
            // Iterates over a snapshot so entries can be removed inside the loop; each line
            // reopens the file in append mode.
            string[] temp = mWriteTxt.ToArray();
            foreach (string t in temp)
            {
                using (StreamWriter writer = new StreamWriter(outpath, true, Encoding.UTF8))
                {
                    writer.WriteLine(t);
                }
                mWriteTxt.Remove(t);
            }
        }
    }

    private void HandleLog(string logString, string stackTrace, LogType type)
    {
        switch (type)
        {
            // Only LogType.Error is captured; every other log type is ignored.
            case LogType.Error:
                mWriteTxt.Add(logString);
                mWriteTxt.Add(stackTrace);

                Log(logString);
                Log(stackTrace);
                break;
        }
    }

    public static void Log(params System.Object[] objs)
    {
        string temp = string.Empty;

        for (int i = 0; i < objs.Length; i++)
        {
            if (i == 0)
            {
                temp += objs[i].ToString();
            }
            else
            {
                temp = temp + ", " + objs[i].ToString();
            }
        }

        if (Application.isPlaying)
        {
            // The oldest line is removed before adding whenever the count is above 20, so the list
            // holds at most 21 lines.
            if (mLines.Count > 20)
            {
                mLines.RemoveAt(0);
            }

            mLines.Add(temp);
        }
    }
	
	IEnumerator UpFileToSever(string filePath)
	{ 
		WWWForm form = new WWWForm();
        form.AddField("fileName", filename);
        form.AddBinaryData("content", FileContent(outpath));
        WWW upLoad = new WWW(url, form);
        yield return upLoad;
        // A failed upload is only logged. The file is deleted and logging resumes either way, so
        // an unsent log is lost.
        if (!string.IsNullOrEmpty(upLoad.error) || upLoad.text.Equals("false"))
        {
            Debug.LogWarning(upLoad.error);
        }
        upLoad.Dispose();
        if (File.Exists(outpath))
	    {
            File.Delete(outpath);
        }

		startLog = true;
	}
	
	private byte[] FileContent(string filePath)
	{ 
	    using(FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
	    {
	        byte[] fileContent = new byte[stream.Length];
	        stream.Read(fileContent, 0, (int)stream.Length);
	        if(stream!=null)
	        {
	            stream.Close();
	            stream.Dispose();
	        }
	        return fileContent;
	    }
	}
	
}
