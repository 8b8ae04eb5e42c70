using System;
using System.Collections.Generic;
using System.IO;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Facebook login, the user's name and picture, and sharing of the app link and the match GIF. One
/// object lives across scenes; a later copy destroys itself.
/// </summary>
public class FBManager : MonoBehaviour
{
    public static FBManager instance = null;

    // Set when "share" found the user logged out; the GIF is posted once the login has loaded the profile.
    public static bool shareGIFAfterLogin;

    public string fbName;
    public Texture2D userImage;
    // Shown on the connect button while logged out.
    public Sprite fbImage;

    string appLink = "https://play.google.com/store/apps/details?id=ANDROID_PACKAGE_NAME";

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        if (!FB.IsInitialized)
        {
            FB.Init(OnInitComplete);
        }
    }

    void OnInitComplete()
    {
        Debug.Log("FB initialized: " + FB.IsInitialized);
    }

    public static bool IsLoggedIn()
    {
        return FB.IsLoggedIn;
    }

    public void FetchFBNameImage()
    {
        if (FB.IsLoggedIn)
        {
            LoadNameImage();
        }
    }

    public void Login()
    {
        FB.LogInWithReadPermissions(new List<string> { "public_profile" }, OnLogin);
    }

    void OnLogin(ILoginResult result)
    {
        if (!result.Cancelled)
        {
            LoadNameImage();
        }
    }

    // The name first, then the picture; the UI is told once both are in.
    void LoadNameImage()
    {
        FB.API("/me?fields=name", HttpMethod.GET, OnName);
    }

    void OnName(IGraphResult result)
    {
        fbName = (string)result.ResultDictionary["name"];
        FB.API("/me/picture?type=square&height=128&width=128", HttpMethod.GET, OnPicture);
    }

    void OnPicture(IGraphResult result)
    {
        userImage = result.Texture;
        GameController.instance.uiControl.FBLoggedIn();
        if (shareGIFAfterLogin)
        {
            shareGIFAfterLogin = false;
            ShareGIF();
        }
    }

    public void Logout()
    {
        FB.LogOut();
        fbName = null;
        userImage = null;
        GameController.instance.uiControl.FBLoggedOut();
    }

    public void ShareAppLink()
    {
        FB.ShareLink(new Uri(appLink), "Flick your pen", "Knock the other pens off the table!");
    }

    public void ShareGIFCheckInternet()
    {
        StartCoroutine(GameController.instance.CheckInternetConnection(connected =>
        {
            if (!connected)
            {
                GameController.instance.uiControl.ShowNotification("No internet connection", 2f);
            }
            else if (FB.IsLoggedIn)
            {
                ShareGIF();
            }
            else
            {
                shareGIFAfterLogin = true;
                Login();
            }
        }));
    }

    // Posts the GIF that Record saved last.
    void ShareGIF()
    {
        GameController.instance.uiControl.ShowProgressPanel();
        GameController.instance.uiControl.UpdateProgress(0f, "Uploading GIF");
        WWWForm form = new WWWForm();
        form.AddBinaryData("image", File.ReadAllBytes(Record.gifPath), Path.GetFileName(Record.gifPath), "image/gif");
        FB.API("/me/photos", HttpMethod.POST, OnGIFPosted, form);
    }

    void OnGIFPosted(IGraphResult result)
    {
        GameController.instance.uiControl.UpdateProgress(1f, "GIF shared");
        Invoke("HideProgress", 1f);
    }

    void HideProgress()
    {
        GameController.instance.uiControl.HideProgressPanel();
    }
}
