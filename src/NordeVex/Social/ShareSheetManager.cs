using System.IO;
using UnityEngine;

namespace NordeVex.Social
{
	/// <summary>
	/// Opens the Android share sheet with a message carrying the score and the screenshot that
	/// FacebookButton has just asked for.
	/// </summary>
	public class ShareSheetManager : MonoBehaviour
	{
		// The file name FacebookButton gives Application.CaptureScreenshot.
		private const string SCREENSHOT_NAME = "GrapplingGarry.png";

		/// <summary>
		/// The shared message; {0} is replaced by the score.
		/// </summary>
		[SerializeField] private string m_message = "I just scored {0} points!";
		[SerializeField] private string m_chooser_title = "Share your score";

		private string m_value = string.Empty;

		private static ShareSheetManager m_instance = null;
		public static ShareSheetManager Instance
		{
			get
			{
				return m_instance;
			}
		}

		void Awake()
		{
			m_instance = this;
		}

		/// <summary>
		/// Keeps the score to put in the message.
		/// </summary>
		public void setValue(string text)
		{
			m_value = text;
		}

		/// <summary>
		/// Builds an ACTION_SEND intent with the message and the screenshot, and starts a chooser for
		/// it on the current activity.
		/// </summary>
		public void showShareSheet()
		{
			string path = Path.Combine(Application.persistentDataPath, SCREENSHOT_NAME);

			AndroidJavaClass intent_class = new AndroidJavaClass("android.content.Intent");
			AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
			intent.Call<AndroidJavaObject>("setAction", intent_class.GetStatic<string>("ACTION_SEND"));

			AndroidJavaClass uri_class = new AndroidJavaClass("android.net.Uri");
			AndroidJavaObject uri = uri_class.CallStatic<AndroidJavaObject>("parse", "file://" + path);
			intent.Call<AndroidJavaObject>("putExtra", intent_class.GetStatic<string>("EXTRA_STREAM"), uri);
			intent.Call<AndroidJavaObject>("putExtra", intent_class.GetStatic<string>("EXTRA_TEXT"),
			                               string.Format(m_message, m_value));
			intent.Call<AndroidJavaObject>("setType", "image/png");

			AndroidJavaClass unity_player = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject activity = unity_player.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject chooser = intent_class.CallStatic<AndroidJavaObject>("createChooser", intent, m_chooser_title);
			activity.Call("startActivity", chooser);
		}
	}
}
