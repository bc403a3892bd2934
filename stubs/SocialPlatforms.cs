// Stand-in for UnityEngine.SocialPlatforms, which MatchManager.cs imports and does not use.
namespace UnityEngine.SocialPlatforms { }
