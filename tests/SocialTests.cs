/*
 * Checks MilenorSocialManager's Share and SendAppRequest through their callbacks. The constructor
 * runs before every test and creates and wakes a manager the way the engine does. Each test then
 * records what a callback received.
 */
using Xunit;

public class SocialTests
{
	public SocialTests()
	{
		Unity.Create<MilenorSocialManager>();
	}

	[Fact]
	public void ShareAnswersPostIdAndService()
	{
		string postId = null;
		SocialService? answered = null;
		SharingRequest request = new SharingRequest { title = "Level 3", message = "I made it" };
		// The success callback gets a non-empty post id and the service the request was sent to.
		// The error callback is null here because this test expects success.
		MilenorSocialManager.Share(request, SocialService.KakaoTalk, (id, service) => { postId = id; answered = service; }, null);
		Assert.False(string.IsNullOrEmpty(postId));
		Assert.Equal(SocialService.KakaoTalk, answered);
	}

	[Fact]
	public void ShareWithoutMessageFails()
	{
		MilenorSocialManager.RequestError? error = null;
		bool succeeded = false;
		// A request with a title but no message fails with RequestError.FAILED, and the success
		// callback is never called.
		MilenorSocialManager.Share(new SharingRequest { title = "Level 3" }, SocialService.Facebook, (id, service) => succeeded = true, (e, service) => error = e);
		Assert.False(succeeded);
		Assert.Equal(MilenorSocialManager.RequestError.FAILED, error);
	}

	[Fact]
	public void AppRequestAnswersService()
	{
		SocialService? answered = null;
		AppRequest request = new AppRequest { userInteractionMode = AppRequest.UserInteractionMode.Silent, userIds = new[] { "u1", "u2" }, title = "Help", message = "Send me a life" };
		// In Silent mode with userIds set, the success callback receives only the service the
		// request went to.
		MilenorSocialManager.SendAppRequest(request, SocialService.SinaWeibo, service => answered = service, null);
		Assert.Equal(SocialService.SinaWeibo, answered);
	}
}
