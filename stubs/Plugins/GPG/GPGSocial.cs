// Stand-in for the plug-in's Google Play Games social platform (set as Social.Active): its local user signs in
// through NerdGPG, and is authenticated while NerdGPG is signed in.
using System;
using UnityEngine.SocialPlatforms;

public class GPGSocial : ISocialPlatform {
	readonly LocalUser user = new LocalUser();

	public ILocalUser localUser { get { return user; } }

	sealed class LocalUser : ILocalUser {
		public string userName { get { return authenticated ? "Player" : ""; } }
		public bool authenticated { get { return NerdGPG.Instance().isSignedIn(); } }

		public void Authenticate(Action<bool> callback) {
			NerdGPG.Instance().signIn(callback);
		}
	}
}
