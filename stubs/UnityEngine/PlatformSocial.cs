// Stand-in for Unity's Social API: Social.Active (a plug-in sets its own platform) and the local user. Until one is
// set, the engine's own platform answers: no service, so the user stays signed out.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform active;
		public static ISocialPlatform Active { get { return active ?? (active = new NoService()); } set { active = value; } }
		public static ILocalUser localUser => Active.localUser;

		sealed class NoService : ISocialPlatform, ILocalUser
		{
			public ILocalUser localUser => this;
			public string userName => "";
			public bool authenticated => false;
			public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string userName { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		bool authenticated { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
	}
}
