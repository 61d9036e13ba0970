/*
 * Signs in to the cloud platform. Begin authenticates through GPGSocial; on success, NerdGPG is
 * asked to load cloud slots 0 through 10, and SignInCompleted fires when the load finishes.
 * SignInFailed fires on refusal, on timeout, in the editor or when already signed in. isSigningIn
 * is set by Begin and cleared by handlers the static constructor attaches to both events.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System;

public static class SignIn
{
    private const float CONNECT_TIMEOUT = 40f;

    private static bool isSigningIn = false;

    public static bool IsSigningIn { get { return isSigningIn; } }

    public static bool IsSignedIn
    {
        get
        {
            // The editor never counts as signed in, so purchases there always go through the
            // confirmation menu.
            if (Application.isEditor)
                return false;

            return NerdGPG.Instance().isSignedIn() && SaveSystem.TestConnection();
        }
    }

    private static bool iCloudSynchronised = false;

    public static event EventHandler SignInFailed;

    public static event EventHandler SignInCompleted;

    private static float timeSinceConnect;

    static SignIn()
    {
        SignInCompleted += (s, e) => isSigningIn = false;
        SignInFailed += (s, e) => isSigningIn = false;
    }

    public static void Begin()
    {
        isSigningIn = true;

        if (IsSignedIn)
        {
            SignInFailed.Raise(null, null);
            return;
        }

        if (Application.isEditor)
        {
            SignInFailed.Raise(null, null);
            return;
        }

        InitGPG();
    }

    private static void InitGPG()
    {
        Debug.Log("Authenticating cloud platform...");
        Social.Active = new GPGSocial();
        Social.localUser.Authenticate(OnAuthCB);

        // A per-frame handler tracks elapsed time, and either outcome event removes it, and
        // itself, through DisableTimeout.
        timeSinceConnect = 0f;

        PersistentData.Sing.UpdateCalled += CheckTimeout;
        SignInFailed += DisableTimeout;
        SignInCompleted += DisableTimeout;
    }

    private static void CheckTimeout(object sender, EventArgs e)
    {
        // Adds the frame time and fails the sign-in once 40 seconds have passed; DisableTimeout
        // then unhooks this handler, so the failure is raised only once.
        if ((timeSinceConnect += Time.deltaTime) > CONNECT_TIMEOUT)
            SignInFailed.Raise(sender, e);
    }

    private static void DisableTimeout(object sender, EventArgs e)
    {
        SignInFailed -= DisableTimeout;
        SignInCompleted -= DisableTimeout;

        PersistentData.Sing.UpdateCalled -= CheckTimeout;
    }

    private static void OnAuthCB(bool result)
    {
        Debug.Log(string.Format("GPG: Got Login Response: {0}", result));

        if (result)
        {
            // Removing before adding keeps a single subscription across repeated successful
            // callbacks.
            NerdGPG.Instance().LoadComplete -= OnLoadComplete;
            NerdGPG.Instance().LoadComplete += OnLoadComplete;

            for (int i = 0; i < 11; i++)
            {
                // Each slot gets one retry, and a second failure is ignored so the remaining slots
                // are still requested.
                try
                {
                    NerdGPG.Instance().loadFromCloud(i);
                }
                catch
                {
                    try
                    {
                        NerdGPG.Instance().loadFromCloud(i);
                    }
                    catch
                    {

                    }
                }
            }
        }
        else
        {
            SignInFailed.Raise(null, null);
        }
    }

    private static void OnLoadComplete(object sender, EventArgs<System.Collections.Generic.KeyValuePair<int, bool>> e)
    {
        Debug.Log("Cloud data load complete.");

        // Unhooks after the first completion, so SignInCompleted is raised once per successful
        // authentication.
        NerdGPG.Instance().LoadComplete -= OnLoadComplete;

        SignInCompleted.Raise(null, null);
    }
}
