/*
 * Writes the game's log messages to an HTML file on the device and shows the latest Log calls on
 * screen. Start records the instance and deactivates the object. EnableOutLog needs Start to have
 * run: it reactivates the object, writes a timestamped header and hooks HandleLog to GameSystem's
 * log action, once. HandleLog only queues formatted table rows, and Update, which runs while the
 * object is active, appends that queue to the file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class CellPhoneOutLog : MonoBehaviour {
		public static CellPhoneOutLog Instance;
		
		private string outpath;

		/// <summary>
		/// Guards EnableOutLog so the header is written and the handler hooked only once.
		/// </summary>
		private bool enableOutLog = false;

		private static List<string> mLines = new List<string>();
		private static List<string> mWriteTxt = new List<string>();

		public static void EnableOutLog()
		{
			if(Instance.enableOutLog)
				return;

			Instance.gameObject.SetActive(true);
			Instance.Init();

			Instance.enableOutLog = true;
		}
		
		void Start ()
		{
			Instance = this;
			this.gameObject.SetActive(false);
		}

		void Init()
		{
			outpath = AssetManager.PERSISTENT_DATA_PATH + "/outLog.html";
			
			Debug.LogWarning (">>>>>>> path : " + outpath);
			using (StreamWriter sw = new StreamWriter( outpath , true, Encoding.UTF8))
			{
				sw.WriteLine(string.Format("<font color = '00bb00'><br><br><br>//{0}<br>//{1}<br><br></font>","LogOut Start",System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss")));
			}
			
			GameSystem.Instance.unityLogAction += HandleLog;
		}

		void Update()
		{
			if(enableOutLog && mWriteTxt.Count>0)
			{
				// Iterates a copy so removing flushed entries from mWriteTxt does not break the
				// loop; each line reopens the file in append mode.
				string[] arr = mWriteTxt.ToArray();
				foreach(string s in arr)
				{
					using (StreamWriter sw = new StreamWriter( outpath , true, Encoding.UTF8))
					{
						sw.WriteLine(s);
					}
					mWriteTxt.Remove(s);
				}
			}
		}

		void HandleLog(string logString, string stackTrace, LogType type)
		{
			string text;
			switch(type)
			{
			case LogType.Error:
			case LogType.Exception:
				// Errors and exceptions also carry the stack trace, with newlines turned into <br>
				// for HTML.
				text = string.Format("<tr><td><font color = 'ff0000'>[{0}] {1} </font> </td><td>{2}<br>{3}</td></tr><br>",
				                     type,
				                     System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"),
				                     logString,
				                     stackTrace.Replace("\n","<br>"));
				break;
			case LogType.Warning:
				text = string.Format("<tr><td><font color = 'ff8900'>[{0}] {1} </font> </td><td>{2}</td></tr><br>",
				                     type ,
				                     System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") ,
				                     logString);
				break;
			default:
				text = string.Format("<tr><td><font color = '0000ff'>[{0}] {1} </font> </td><td>{2}</td></tr><br>",
				                     type ,
				                     System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") ,
				                     logString);
				break;
			}

			mWriteTxt.Add(text);
		}

		static public void Log (params object[] objs)
		{
			string text = string.Empty;
			for (int i = 0; i < objs.Length; ++i)
			{
				if (i == 0) text += objs[i].ToString();
				else text += ", " + objs[i].ToString();
			}

			if (Application.isPlaying)
			{
				// Drops the oldest line before adding, so at most 21 lines are kept.
				if (mLines.Count > 20) mLines.RemoveAt(0);
				mLines.Add(text);
			}
		}
		void OnGUI ()
		{
			GUI.color = Color.red;
			for (int i = 0, imax = mLines.Count; i < imax; ++i)
				GUILayout.Label( mLines[i] );
		}
}
