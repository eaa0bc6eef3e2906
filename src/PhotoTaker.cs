/*
 * Captures the screen to a PNG in persistent storage and, outside the editor, hands it to an
 * Android share intent along with a progress message. Share delays the capture by 0.255 s.
 * isProcessing keeps Share2 from starting a second coroutine while one is still running.
 */
using System.IO;
using System.Collections;
using UnityEngine;
public class PhotoTaker : MonoBehaviour
{ 
    private bool isProcessing = false;
	public void Share() {
		Invoke("Share2", 0.255f);
	}
	
	void Share2() {
		if (isProcessing == false) {
			StartCoroutine (ShareScreenshot());
		}
	}
	
    public IEnumerator ShareScreenshot()
    {
        isProcessing = true;
        // Waiting for the end of the frame lets ReadPixels read the fully rendered frame.
        yield return new WaitForEndOfFrame();

        Texture2D screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0, true);
        screenTexture.Apply();

        byte[] dataToSave = screenTexture.EncodeToPNG(); 
        Destroy(screenTexture);
        // The fixed file name means each share overwrites the previous screenshot.
        string destination = Path.Combine(Application.persistentDataPath, "ScreenShot.png"); 
   
        File.WriteAllBytes(destination, dataToSave);
       if (!Application.isEditor)
        {
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
  
            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");      
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
              intentObject.Call<AndroidJavaObject>("setType", "image/png");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
           
            int score = 0;
            // Progress adds each pack's open count minus one: packs of 5 and 1 give 4 + 0 = 4.
            for (int i=0; i<Variables.Instance.openLevesPack.Length; i++) {
            	score = score + (Variables.Instance.openLevesPack[i] - 1);
            }
           string txt = "Join Nums - it's cool puzzle! My progress of " + score.ToString() + " levels! Can you beat it? http://number-puzzle.example";
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), txt);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), "Join Nums");
              
            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);
        }
        isProcessing = false;
    }
}
