/* Stand-in for the native Milenor library's social part and the social networks behind it.
 * Answers synchronously through the handlers given to setCallbacks. */
#include <stdio.h>

typedef struct { const char *title; const char *message; } SharingRequest;
typedef struct { int userInteractionMode; const char *userIds; const char *title; const char *message; } AppRequestInternal;
typedef void (*ShareSuccessHandler)(const char *sharedPostId, int service, void *onSuccess, void *onError);
typedef void (*SendAppRequestSuccessHandler)(int service, void *onSuccess, void *onError);
typedef void (*ErrorHandler)(int error, int service, void *onSuccess, void *onError);

enum { CANCELED = 0, FAILED = 1 };

static ShareSuccessHandler g_share_success;
static SendAppRequestSuccessHandler g_app_request_success;
static ErrorHandler g_error;
static int g_post_count;

void _milenor_social_manager_setCallbacks(ShareSuccessHandler share_success, SendAppRequestSuccessHandler app_request_success, ErrorHandler error)
{
	g_share_success = share_success;
	g_app_request_success = app_request_success;
	g_error = error;
}

void _milenor_social_manager_share(SharingRequest *request, int service, void *onSuccess, void *onError)
{
	char post_id[32];
	if (!request->message || !*request->message) {
		g_error(FAILED, service, onSuccess, onError);
		return;
	}
	snprintf(post_id, sizeof post_id, "post_%d_%d", service, ++g_post_count);
	g_share_success(post_id, service, onSuccess, onError);
}

void _milenor_social_manager_send_app_request(AppRequestInternal *request, int service, void *onSuccess, void *onError)
{
	if (!request->userIds || !*request->userIds)
		g_error(FAILED, service, onSuccess, onError);
	else
		g_app_request_success(service, onSuccess, onError);
}
