/*
 * Gives UI buttons parameterless methods that open fixed web links through Application.OpenURL, or
 * pass the shared shareText with this object's shareImage to the UM_ShareUtility share calls.
 */
using UnityEngine;

public class Social : MonoBehaviour {
	public Texture2D shareImage;

	/// <summary>
	/// Each link is a plain address, handed to OpenURL as it stands.
	/// </summary>
	public static string facebookLikeURL = "http://www.facebook.com/plugins/likebox.php?href=https%3A%2F%2Fwww.facebook.com%2FExampleStudio&width&height=590&colorscheme=light&show_faces=true&header=true&stream=true&show_border=true&appId=YOUR_FACEBOOK_APP_ID";
	public static string twitterURL = "https://twitter.com/ExampleStudio";
	public static string androidURL = "http://links.example/android";
	public static string appleURL = "http://links.example/apple";
	public static string shapesLandingPageURL = "http://links.example/landing";

    /// <summary>
    /// Static, so every Social instance shares one text; it starts empty and every share method
    /// sends whatever it holds when called.
    /// </summary>
    public static string shareText = string.Empty;

    public void FacebookLikeURL() {
		Application.OpenURL(facebookLikeURL);
	}
    public void AndroidURL()
    {
        Application.OpenURL(androidURL);
    }
    public void AppleURL()
    {
        Application.OpenURL(appleURL);
    }
    public void LandingPageURL()
    {
        Application.OpenURL(shapesLandingPageURL);
    }
    public void TwitterURL() {
		Application.OpenURL(twitterURL);
	}


    public void MediaShare()
    {
        UM_ShareUtility.ShareMedia(string.Empty, shareText, shareImage);
    }

    public void FacebookShare()
    {
        UM_ShareUtility.FacebookShare(shareText, shareImage); 
    }

    public void TwitterShare()
    {
		UM_ShareUtility.TwitterShare(shareText, shareImage);
    }
}
